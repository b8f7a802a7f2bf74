/*
 * Describes one workflow action bound to a DTMF key: the action, whether it is active, its
 * destination and a call number or workflow identifier. The static helpers encode an action and a
 * destination as one identifier string and decode it back, treating any unrecognized part as
 * Unknown. ExtensionData lets DataContract round trips keep members this type does not declare.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
  [DataContract]
  public class CFGUMSPAWorkflowAction : IExtensibleDataObject
  {
    public CFGUMSPAWorkflowAction(Actions action, bool active, String callNumberOrWorkflowGuid, Destinations destination, String dtmfKeyId)
    {
      Action = action;
      Active = active;
      CallNumberOrWorkflowGuid = callNumberOrWorkflowGuid;
      Destination = destination;
      DTMFKeyId = dtmfKeyId;
    }

    [DataMember]
    public Actions Action { get; set; }

    [DataMember]
    public bool Active { get; set; }

    [DataMember]
    public String CallNumberOrWorkflowGuid { get; set; }

    [DataMember]
    public Destinations Destination { get; set; }

    [DataMember]
    public String DTMFKeyId { get; set; }

    public ExtensionDataObject ExtensionData { get; set; }

    /// <summary>
    /// Exit, Record and Unknown yield the action name alone, while Transfer appends '_' and the
    /// destination. For example, Transfer with UserMobile gives 'Transfer_UserMobile', and Exit
    /// with Workflow gives 'Exit'.
    /// </summary>
    public static String GetActionId(Actions action, Destinations destination)
    {
      String actionString = Enum.GetName(typeof(Actions), action);
      String destinationString = Enum.GetName(typeof(Destinations), destination);

      if ((action == Actions.Exit) || (action == Actions.Record) || (action == Actions.Unknown))
      {
        return actionString;
      }

      return actionString + "_" + destinationString;
    }

    public static Actions GetActionFromActionId(String actionId)
    {
      if (actionId == null)
      {
        return Actions.Unknown;
      }

      // Only the text before the first '_' is checked, against exact case-sensitive names:
      // 'Transfer_UserMobile' gives Transfer, while 'transfer' gives Unknown.
      String actionString = actionId.Split('_')[0];

      //Check if action string is valid
      if (Enum.IsDefined(typeof(Actions), actionString))
      {
        return (Actions)Enum.Parse(typeof(Actions), actionId.Split('_')[0]);
      }

      return Actions.Unknown;
    }

    public static Destinations GetDestinationFromActionId(String actionId)
    {
      if (actionId == null)
      {
        return Destinations.Unknown;
      }

      String[] actionIdSplit = actionId.Split('_');

      // An identifier without '_', such as 'Exit', has no destination part; any segments after the
      // second are ignored.
      if (actionIdSplit.Length == 1)
      {
        return Destinations.Unknown;
      }
      String destinationString = actionId.Split('_')[1];

      //Check if destination string is valid
      if (Enum.IsDefined(typeof(Destinations), destinationString))
      {
        return (Destinations)Enum.Parse(typeof(Destinations), destinationString);
      }

      return Destinations.Unknown;
    }

    [DataContract]
    public enum Actions
    {
      [EnumMember]
      Exit,
      [EnumMember]
      Record,
      [EnumMember]
      Transfer,
      [EnumMember]
      Unknown
    }

    [DataContract]
    public enum Destinations
    {
      /// <summary>
      /// Unknown is listed first, so it is the zero value and default(Destinations); in Actions the
      /// zero value is Exit.
      /// </summary>
      [EnumMember]
      Unknown,
      [EnumMember]
      UserDefined,
      [EnumMember]
      UserHeadOffice,
      [EnumMember]
      UserHomeOffice,
      [EnumMember]
      UserMobile,
      [EnumMember]
      UserPrivate,
      [EnumMember]
      UserSubstitute,
      [EnumMember]
      UserTeamAssistant,
      [EnumMember]
      Workflow,
      [EnumMember]
      CallRedirectedNumber
    }
  }
}
