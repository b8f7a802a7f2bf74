using System;
using System.ServiceModel;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.Conference
{
  #region IConversationManagerContract
  /// <summary>
  /// Requires a session, so bindings without session support cannot host this contract. The
  /// operation names are fixed strings and form the wire format, so renaming a method does not
  /// rename its operation.
  /// </summary>
  [ServiceContract(SessionMode = SessionMode.Required)]
  [ServiceKnownType(typeof(ATGuid))]
  [ATContract(typeof(IConversationManagerContract))]
  [ATWcfShieldExceptions()]
  public interface IConversationManagerContract
  {
    /// <summary>
    /// Findet die ConversationId anhand der RoomId
    /// </summary>
    [OperationContract(Name = "IConversationManagerContract.FindConversationIdByRoom")]
    ATCConversationId FindConversationIdByRoom(ATGuid a_roomGuid, ATGuid a_roomDBGuid, bool a_roomIsCtiConference);

    /// <summary>
    /// Schließt die Konversation mit der übergebenen ConversationId (wenn man daran beteiltigt ist)
    /// </summary>
    /// <param name="a_conversationId">ConversationId der Konversation</param>
    /// <param name="a_closingMember">Member der Konversation wünscht, dass die Konversation beendet wird</param>
    /// <param name="a_predictResultOnly">Nur Vorschau des Ergebnisses; setzt keine Aktion ab</param>
    /// <param name="a_forceClose">Erzwingt das Schließen der Konversation</param>
    [OperationContract(Name = "IConversationManagerContract.CloseConversationAsync")]
    Task<ATCCloseConversationResult> CloseConversationAsync(ATCConversationId a_conversationId, ATUri a_closingMember, bool a_predictResultOnly, bool a_forceClose);

    /// <summary>
    /// Zeige eine geschlossene Konversation
    /// </summary>
    /// <param name="a_conversationId">ConversationId der Konversation</param>
    /// <param name="a_showingMember">Member der Konversation</param>
    [OperationContract(Name = "IConversationManagerContract.ShowConversationAsync")]
    Task<bool> ShowConversationAsync(ATCConversationId a_conversationId, ATUri a_showingMember);

    /// <summary>
    /// Setzt die Rolle eines Members der Konversation
    /// </summary>
    /// <param name="a_conversationId">Id der Konversation</param>
    /// <param name="a_member">Uri des Members, dessen Rolle gesetzt werden soll</param>
    /// <param name="a_newRole">Setzt die neue Rolle</param>
    [OperationContract(Name = "IConversationManagerContract.SetConversationMemberRoleAsync")]
    Task SetConversationMemberRoleAsync(ATCConversationId a_conversationId, ATUri a_member, ATCConversationMemberRole a_newRole);

    /// <summary>
    /// Entfernt einen Member aus der Konversation
    /// </summary>
    /// <param name="a_conversationId">Id der Konversation</param>
    /// <param name="a_removingMember">Uri des Members welcher den anderen entfernt</param>
    /// <param name="a_removedMember">Uri des Members der aus der Konversation entfernt werden soll</param>
    /// <param name="a_removedMemberCallGuid">Call des entfernten Members in der Konversation</param>
    [OperationContract(Name = "IConversationManagerContract.RemoveConversationMemberAsync")]
    Task RemoveConversationMemberAsync(ATCConversationId a_conversationId, ATUri a_removingMember, ATUri a_removedMember, ATGuid? a_removedMemberCallGuid);

    /// <summary>
    /// Gibt konfigurierte Eigenschaften zurück
    /// </summary>
    [OperationContract(Name = "IConversationManagerContract.GetConversationCaps")]
    ATCConversationCaps GetConversationCaps(ATClientVersionInfo a_clientVersion);
  }
  #endregion
}
