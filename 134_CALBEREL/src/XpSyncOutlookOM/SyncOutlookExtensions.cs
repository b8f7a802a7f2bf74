/*
 * Extension methods that close or update the sync connection, the sync module and the sync form
 * while tolerating null targets. The close helpers return true for a null target or a clean close,
 * and false after an exception. The form helpers marshal their calls to the form's UI thread with
 * Invoke when needed.
 */
namespace CALBEREL.XpSyncOutlookOM
{
  using CALBEREL.Atlas.Log;
  using System;
  using System.Windows.Forms;

  public static class SyncOutlookExtensions
  {
    #region [AUPConnection]
    /// <summary>
    /// A null connection counts as already closed and returns true; a failing Disconnect is logged
    /// as an error.
    /// </summary>
    internal static bool CloseSafe(this AUPConnection connection, IATLog a_logger = null)
    {
      if (connection == null)
        return true;
      var logger = ATLogVerifier.Verify(a_logger);
      try
      {
        connection.Disconnect();
        return true;
      }
      catch (Exception ex)
      {
        logger.ERROR(ex);
      }
      return false;
    }
    #endregion

    #region [frmSync]
    /// <summary>
    /// Unlike the other CloseSafe overloads, this one drops exceptions without logging them.
    /// </summary>
    internal static bool CloseSafe(this frmSync syncForm)
    {
      if (syncForm == null)
        return true;
      try
      {
        if (syncForm != null)
          syncForm.Close();

        return true;
      }
      catch (Exception)
      {
      }
      return false;
    }

    /// <summary>
    /// Does nothing for a null form or action, or when the form is hidden. Otherwise it runs the
    /// action on the form's UI thread and waits for it, logging failures as warnings.
    /// </summary>
    internal static void InvokeSafe(this frmSync syncForm, Action<frmSync> fnInvokeOnForm, IATLog a_logger = null)
    {
      if (syncForm == null)
        return;

      if (fnInvokeOnForm == null)
        return;

      var logger = ATLogVerifier.Verify(a_logger);
      try
      {
        if (syncForm.Visible == false)
          return;

        syncForm.Invoke(new MethodInvoker(() => fnInvokeOnForm(syncForm)));
      }
      catch (Exception ex)
      {
        logger.WARNING(ex);
      }
    }

    /// <summary>
    /// Sets the property directly on the UI thread and marshals it with Invoke otherwise;
    /// exceptions are not caught here.
    /// </summary>
    public static void SetVisibleSafe(this frmSync syncForm, bool visible)
    {
      if (syncForm == null)
        return;

      if (syncForm.InvokeRequired)
      {
        syncForm.Invoke(new MethodInvoker(()=> { syncForm.Visible = visible; }));
        return;
      }

      syncForm.Visible = visible;
    }

    /// <summary>
    /// Shows, raises and repaints the form in that order, always on its UI thread.
    /// </summary>
    public static void BringToFrontSafe(this frmSync syncForm)
    {
      if (syncForm == null)
        return;

      if (syncForm.InvokeRequired)
      {
        syncForm.Invoke(new MethodInvoker(() =>
        {
          syncForm.Visible = true;
          syncForm.BringToFront();
          syncForm.Refresh();
        }));
        return;
      }

      syncForm.Visible = true;
      syncForm.BringToFront();
      syncForm.Refresh();
    }


    #endregion

    internal static bool CloseSafe(this ModSync syncModule, IATLog a_logger = null)
    {
      if (syncModule == null)
        return true;
      var logger = ATLogVerifier.Verify(a_logger);
      try
      {
        syncModule.Close();
        return true;
      }
      catch (Exception ex)
      {
        logger.ERROR(ex);
      }
      return false;
    }
  }
}
