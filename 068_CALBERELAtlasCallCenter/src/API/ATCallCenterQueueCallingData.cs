using System;

namespace CALBEREL.Atlas.CallCenter.API
{
  /// <summary>
  ///  Data class for queue calling information.
  /// </summary>
  public class ATCallCenterQueueCallingData
  {
    /// <summary>
    /// Calling number.
    /// </summary>
    public String Number { get; private set; }

    /// <summary>
    /// Optional comment.
    /// </summary>
    public String Comment { get; private set; }

    /// <summary>
    /// Values are kept exactly as given, including null. Both are fixed after construction.
    /// </summary>
    internal ATCallCenterQueueCallingData(String a_number, String a_comment)
    {
      Number = a_number;
      Comment = a_comment;
    }
  }
}
