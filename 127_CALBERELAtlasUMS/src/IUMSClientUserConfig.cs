using System;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.UMS.Config.User;
using System.ServiceModel;
using System.Runtime.InteropServices;
using CALBEREL.Atlas.Resource;
using System.Collections.Generic;

namespace CALBEREL.Atlas.UMS
{
	/// <summary>
	/// Partial interface for remote .Net access
	/// </summary>
	[ComVisible(false)]
    [ServiceContract(SessionMode = SessionMode.Required)]
    [ATContract(typeof(IUMSClientUserConfig))]
    [ServiceKnownType(typeof(ATStringCollection))]
    [ServiceKnownType(typeof(ATStringDictionary))]
    [ServiceKnownType(typeof(ATArrayList))]
    [ServiceKnownType(typeof(UMSFaxCoverPageCollection))]
    [ServiceKnownType(typeof(UMSFaxCoverPage))]
    [ATWcfShieldExceptions(true, true)]
    public interface IUMSClientUserConfig
    {
		#region Contract

        /// <summary>
        /// Component version
        /// </summary>
        /// <param name="a_versions">Not used</param>
        /// <returns>Current version</returns>
        [OperationContract(Name = "IUMSClientUserConfig.GetVersion")]
        string GetVersion(
            ATStringCollection a_versions);

        /// <summary>
        /// a_retData is passed by ref so the service can fill the attributes of the single user it
        /// finds.
        /// </summary>
        [OperationContract(Name = "IUMSClientUserConfig.SearchUserSingle")]
        bool SearchUserSingle(
            string             a_searchKey,
            ATStringCollection a_searchValues,
            ATStringCollection a_attributes,
            ATStringDictionary a_filter,
            string             a_filterType,
            ref ATStringDictionary a_retData);

		/// <summary>
		/// This overload has no OperationContract, so it is not exposed by the service and cannot
		/// be called remotely.
		/// </summary>
		bool SearchUserMulti(
			string a_searchKey,
			ATStringCollection a_searchValues,
			ATStringCollection a_attributes,
			ATStringDictionary a_filter,
			string a_filterType,
			int a_count,
			ref ATArrayList a_retData);

		/// <summary>
		/// Remote variant of the multi search; it returns an array of dictionaries, and a_count
		/// presumably caps how many users come back.
		/// </summary>
		[OperationContract(Name = "IUMSClientUserConfig.SearchUserMulti")]
		bool SearchUserMulti(
			string a_searchKey,
			ATStringCollection a_searchValues,
			ATStringCollection a_attributes,
			ATStringDictionary a_filter,
			string a_filterType,
			int a_count,
			ref ATStringDictionary[] a_retData);

		/// <param name="a_attribute">Name or number in hex + "Property"</param>
		[OperationContract(Name = "IUMSClientUserConfig.SaveUserAttribute")]
		void SaveUserAttribute(
			string a_attribute,
			string a_value,
			string a_userID);

		/// <summary>
		/// Gets the file data for every cover page.
		/// </summary>
		/// <param name="coverPageGuids">coverPageGuids</param>
		/// <returns>fileData in bytes for every cover page</returns>
		/// <exception cref="ATFilesystemException">Failed in reading file system</exception>
		[OperationContract(Name = "IUMSClientUserConfig.GetUserCoverpageFileDatas")]
		Dictionary<String, byte[]> GetUserCoverpageFileDatas(
			String[] coverPageGuids);

		/// <summary>
		/// Gets the coverpage-infos for each coverpage from the coverpage-path.
		/// </summary>
		/// <param name="allowChangeCoverpage">is coverpage changeable by user</param>
		/// <param name="defaultCoverpage">is default coverpage setted by user config</param>
		/// <returns>the collection of available coverpages with infos</returns>
		/// <exception cref="ATFilesystemException">Failed in reading file system</exception>
		[OperationContract(Name = "IUMSClientUserConfig.GetUserCoverpageInfos")]
		UMSFaxCoverPageCollection GetUserCoverpageInfos(
			ref bool allowChangeCoverpage,
			ref String defaultCoverpage);

		/// <summary>
		/// Get selected coverpage-file (from user-coverpage-property or default-coverpage-property) from coverpage-path.
		/// </summary>
		/// <param name="a_coverpageGuid">ID of the coverpage</param>
		/// <param name="a_userID">ID of User</param>
		/// <returns>selected coverpage-file</returns>
		/// <exception cref="ATFilesystemException">Failed in reading file system</exception>
        [OperationContract(Name = "IUMSClientUserConfig.GetUserCoverpageFile")]
        string GetUserCoverpageFile(string a_coverpageGuid, string a_userID);

        /// <summary>
        /// Service is alive (just for WCF still working test)
        /// </summary>
        /// <returns>
        /// true during service is running
        /// </returns>
        [OperationContract(Name = "IUMSClientUserConfig.IsAlive")]
        bool IsAlive();

        /// <summary>
        /// Start search number (Blocking-Search)
        /// </summary>
        /// <param name="a_userID">user-id</param>
        /// <param name="a_numberToSearch">number that should be searched</param>
        /// <param name="a_countryCode">user countrycode (only used if number dont have any contrycode)</param>
        /// <param name="a_areaCode">user areacode (only used if number dont have any areacode)</param>
        /// <param name="a_homeNumber">user homenumber (only used if number dont have any area- or homecode)</param>
        /// <param name="a_internalCnoLength">intenionally length of internal numbers</param>
        /// <param name="a_filterType">filter-type</param>
        /// <returns>search-id or empty</returns>
        [OperationContract(Name = "IUMSClientUserConfig.StartNumberSearch")]
        string StartNumberSearch(string a_userID,
            string a_numberToSearch,
            string a_countryCode,
            string a_areaCode,
            string a_homeNumber,
            int a_internalCnoLength,
            string a_filterType);

        /// <summary>
        /// Send result of searched number
        /// </summary>
        /// <param name="a_userID">user-id</param>
        /// <param name="a_searchID">return of start-number-search</param>
        /// <param name="a_firstName">intern first name</param>
        /// <param name="a_lastName">intern last name</param>
        /// <param name="a_company">intern company</param>
        /// <param name="a_department">intern department</param>
        /// <param name="a_email">intern email</param>
        /// <param name="a_phoneNumber">intern phone-number</param>
        /// <param name="a_faxNumber">intern fax-number</param>
        /// <param name="a_vdirDn">intern vdir-dn</param>
        /// <returns>search-result</returns>
        [OperationContract(Name = "IUMSClientUserConfig.GetNumberSearchResult")]
        bool GetNumberSearchResult(string a_userID, 
        string a_searchID,
        ref string a_firstName,
        ref string a_lastName,
        ref string a_company,
        ref string a_department,
        ref string a_email,
        ref string a_phoneNumber,
        ref string a_faxNumber,
        ref string a_vdirDn);

        /// <summary>
        /// Cancel an active number-search
        /// </summary>
        /// <param name="a_userID">user-id</param>
        /// <param name="a_searchID">search-id</param>
        [OperationContract(Name = "IUMSClientUserConfig.CancelNumberSearch")]
        void CancelNumberSearch(string a_userID, string a_searchID);

        /// <summary>
        /// a_workflowParams is an XML string
        /// example:
        /// 
        ///<params>
        ///  <ordinaryBusinessHoursWorkflowParams>
        ///    <mailBoxSize>50</mailBoxSize>
        ///    <recRsrc>audiofiles/workflows/vmlBeepSound.wav</recRsrc>
        ///    <maxRecTime>180000</maxRecTime>
        ///    <maxSilenceTimeout>6000</maxSilenceTimeout>
        ///    <DTMFMWIOn>*52</DTMFMWIOn>
        ///    <DTMFMWIOff>*53</DTMFMWIOff>
        ///    <phoneTable xmlns="uri:phoneTable" />
        ///    <maxNumFailedAttempts>3</maxNumFailedAttempts>
        ///    <DTMFPlayMsg>1</DTMFPlayMsg>
        ///    <DTMFCallUser>2</DTMFCallUser>
        ///    <DTMFCallCaller>3</DTMFCallCaller>
        ///    <DTMFGotoMain>*</DTMFGotoMain>
        ///    <DTMFDelMsg>#</DTMFDelMsg>
        ///    <DTMFPlayUmsInd>*1</DTMFPlayUmsInd>
        ///    <DTMFCallDestNum>*2</DTMFCallDestNum>
        ///  </ordinaryBusinessHoursWorkflowParams>
        ///</params>
        /// 
        /// </summary>
        [OperationContract(Name = "IUMSClientUserConfig.GetVMWorkflow")]
        bool GetVMWorkflow(string a_userID,
                            string a_userPANumber,
                            string a_calledNumber,
                            string a_callerNumber,
                            string a_callData,
                            string a_dateUTC,
                            string a_timeUTC,
                            ref String ar_workflowName,
                            ref String ar_workflowParams);

        /// <summary>
        /// Returns the parameter XML for an already known workflow name, in the same format as the
        /// example on GetVMWorkflow.
        /// </summary>
        [OperationContract(Name = "IUMSClientUserConfig.GetVMWorkflowParams")]
        bool GetVMWorkflowParams(string a_userID,
                                    string a_workflow,
                                    ref String ar_workflowParams);

		/// <summary>
		/// Send a VXML event
		/// </summary>
        [OperationContract(Name = "IUMSClientUserConfig.SendVXMLEvent")]
        void SendVXMLEvent(string a_event,
                                string a_userGuid,
                                string a_session,
                                String a_eventData,
                                bool a_bLastEvent);

        #endregion

    }
}
