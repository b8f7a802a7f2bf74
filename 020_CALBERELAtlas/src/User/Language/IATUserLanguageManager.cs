/*
 * WCF session contract for languages: reading and changing a given user's language, the calling
 * user's language and culture, the default language, the supported and available language lists, a
 * per-user cache entry to clear, and language templates created, read and saved by object id.
 */
using System.Collections.Generic;
using System.Globalization;
using System.ServiceModel;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.User.Language
{
    /// <summary>
    /// ServiceKnownType registers ATGuid and ATLanguageTemplate with the data contract serializer
    /// for every operation of this contract.
    /// </summary>
    [ServiceKnownType(typeof(ATGuid))]
    [ServiceKnownType(typeof(ATLanguageTemplate))]
    [ATContractAttribute(typeof(IATUserLanguageManager))]
    [ATWcfShieldExceptions]
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IATUserLanguageManager
    {
        [OperationContract(Name = "IATUserLanguageManager.CreateStandardLanguageTemplate")]
        void CreateStandardLanguageTemplate();

        [OperationContract(Name = "IATUserLanguageManager.GetUserLanguage")]
        string GetUserLanguage(ATGuid a_userGuid);

        /// <summary>
        /// Every operation carries an explicit Name prefixed with the interface name, which keeps
        /// these wire names distinct from other contracts' operations.
        /// </summary>
        [OperationContract(Name = "IATUserLanguageManager.ChangeUserLanguage")]
        void ChangeUserLanguage(ATGuid a_userGuid, string a_language);

        [OperationContract(Name = "IATUserLanguageManager.GetSupportedLanguages")]
        Dictionary<string, string> GetSupportedLanguages();

        [OperationContract(Name = "IATUserLanguageManager.ClearUserLanguageCacheSingle")]
        void ClearUserLanguageCacheSingle(ATGuid aGuidUser);

        [OperationContract(Name = "IATUserLanguageManager.GetCurrentUserLanguage")]
        string GetCurrentUserLanguage();

        [OperationContract(Name = "IATUserLanguageManager.GetCurrentUserCultureInfo")]
        CultureInfo GetCurrentUserCultureInfo();

        [OperationContract(Name = "IATUserLanguageManager.SetCurrentUserLanguage")]
        void SetCurrentUserLanguage(string a_language);

        [OperationContract(Name = "IATUserLanguageManager.GetAvailableLanguages")]
        string[] GetAvailableLanguages();

        [OperationContract(Name = "IATUserLanguageManager.GetDefaultLanguage")]
        string GetDefaultLanguage();

        [OperationContract(Name = "IATUserLanguageManager.SetDefaultLanguage")]
        void SetDefaultLanguage(string a_language);

        [OperationContract(Name = "IATUserLanguageManager.GetLanguageTemplate")]
        ATLanguageTemplate GetLanguageTemplate(ATGuid a_objectId);

        /// <summary>
        /// Creation returns an ATGuid; reading and saving address a template by an ATGuid object
        /// id.
        /// </summary>
        [OperationContract(Name = "IATUserLanguageManager.CreateLanguageTemplate")]
        ATGuid CreateLanguageTemplate(ATLanguageTemplate a_template);

        [OperationContract(Name = "IATUserLanguageManager.SaveLanguageTemplate")]
        void SaveLanguageTemplate(ATGuid a_objectId, ATLanguageTemplate a_template);
    }
}
