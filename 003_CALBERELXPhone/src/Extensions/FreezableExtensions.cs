/*
 * Adds a TryFreeze extension that freezes a Freezable only when CanFreeze allows it.
 */
using System.Windows;

namespace CALBEREL.XPhone.Extensions {

  public static class FreezableExtensions {
    public static void TryFreeze(this Freezable a_freezable) {
      if (a_freezable.CanFreeze) {
        a_freezable.Freeze();
      }
    }
  }

}
