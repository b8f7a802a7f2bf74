/*
 * Holds an optional progress position, maximum and text, each of which stays null until a caller
 * sets it.
 */
namespace CALBEREL.AddIn.Word.Fax.GetSettings.Dialog
{
  internal class ProgressData
  {
    public int? ActualValue { get; set; }

    public int? MaxValue { get; set; }

    public string ProgressText { get; set; }

    public ProgressData() {
      ActualValue = null;
      MaxValue = null;
      ProgressText = null;
    }
  }
}
