#if !XPTEL3_ALLOW_OBSOLETE
#pragma warning disable CS0618 // Type or member is obsolete
#define XPTEL3_DISABLE_CS0618
#endif
namespace CALBEREL.Atlas.Telephony
{
  using System;
  using System.ServiceModel;

  using CALBEREL.Atlas.Telephony.Conference;
  using CALBEREL.Atlas.Telephony.Softphone;
  using CALBEREL.Atlas.Telephony.Fmc;
  using CALBEREL.Atlas.Connection;

  /// <summary>
  /// the client part of all contracts from inside a thin client.
  /// </summary>
  [ServiceContract( SessionMode = SessionMode.Required, CallbackContract = typeof( ITelephonyClientCallback ) )]
  [ServiceKnownType( typeof( ATGuid ) )]
  [ATContract( typeof( ITelephonyClient ), CallbackContract = typeof( ITelephonyClientCallback ) )]
  [ATWcfShieldExceptions( true )]
  public interface ITelephonyClient
  {
    #region Properties

    [OperationContract( Name = "ITelephonyClient.GetError" )]
    bool GetError( Int32 a_nID
      , out Int32 a_nTelErrorCode
      , out string a_sDescription );

    #endregion


    #region ITelephonyClient Connection Service

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.SetLicenseKey" )]
    int SetLicenseKey( string a_sKey, string a_sInterface, bool a_bInternal );
    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetConnectInfo" )]
    Int32 GetConnectInfo( bool a_bEnableException,
      out string a_guidConnection,
      out string[] a_arrEventIPAddress,
      out Int32[] a_arrEventPort,
      out Int32 a_secondsKeepAlive,
      out Int32 a_secondsAutoReconnect );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetDialParams" )]
    int GetDialParams( bool a_bEnableException,
      out string[] a_arrGuid,
      out Int32[] a_arrModifyTime,
      out string[] a_arrName,
      out string[] a_arrPBXAddress );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetDialParam" )]
    int GetDialParam( string a_guid,
      bool a_bEnableException,
      out Int32 a_tModifyTime,
      out string a_sStream );
    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetDialParamEx" )]
    int GetDialParamEx( string a_guid,
      bool a_bEnableException,
      Int32 a_tCurrentModifyTime,
      string a_sOptions,
      out Int32 a_tModifyTime,
      out string a_sStream );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.InitConnect" )]
    int InitConnect( string[] a_arrPropName, string[] a_arrPropValue );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.ConnectClt" )]
    int ConnectClt( bool a_bEnableException,
      int a_millisecondsEventCollectTime );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.ConnectSrv" )]
    int ConnectSrv( bool a_bEnableException,
      int a_millisecondsEventCollectTime );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.Disconnect" )]
    int Disconnect();
    #endregion

    #region ITelephonyClient Service

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetVirtualLines" )]
    int GetVirtualLines( out string[] a_arrGuid,
      out string[] a_arrName,
      out Int32[] a_arrType,
      out Int32[] a_arrFlags,
      out string[] a_arrGuidParent,
      out Int32[] a_arrChildIndex );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetVirtualLineInfo" )]
    int GetVirtualLineInfo( string a_guidVirtualLine,
      out string a_sName,
      out Int32 a_nType,
      out Int32 a_nFlags,
      out string a_guidParent,
      out Int32 a_nChildIndex );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetVirtualLineInfoN" )]
    int GetVirtualLineInfoN( string[] a_arrGuidVirtualLine,
      out string[] a_arrName,
      out Int32[] a_arrType,
      out Int32[] a_arrFlags,
      out string[] a_arrGuidParent,
      out Int32[] a_arrChildIndex );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetPBXLines" )]
    int GetPBXLines( string a_guidVirtualLine,
      out string[] a_arrGuidLine,
      out string[] a_arrLineName,
      out string[] a_arrLineAddress,
      out string[] a_arrProvider );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetPBXLinesN" )]
    int GetPBXLinesN( string[] a_arrGuidVirtualLine,
      out Int32[] a_arrCountLines,
      out string[] a_arrGuidLine,
      out string[] a_arrLineName,
      out string[] a_arrLineAddress,
      out string[] a_arrProvider );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetActiveLines" )]
    int GetActiveLines( string a_guidVirtualLine,
      out string[] a_arrGuidLine,
      out string[] a_arrLineName,
      out string[] a_arrLineAddress,
      out string[] a_arrProvider );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetPrimaryLine" )]
    int GetPrimaryLine( string a_guidVirtualLine,
      out string a_guidLine,
      out string a_sLineName,
      out string a_sLineAddress,
      out string a_sProvider );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetVirtualLineActiveClients" )]
    int GetVirtualLineActiveClients( string a_guidVirtualLine,
      out string[] a_arrGuidClient,
      out string[] a_arrGuidUser,
      out string[] a_arrComputer,
      out bool[] a_arrOwner,
      out Int32[] a_arrClientConnectTime );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.SetVirtualLineName" )]
    System.Int32 SetVirtualLineName( System.String a_guidVirtualLine,
      System.String a_newName );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.InitVirtualLine" )]
    int InitVirtualLine( string a_guidVirtualLine,
      bool a_bOwner,
      bool a_bPrimaryLineOnly,
      int a_nConfigChangeMode,
      string a_guidPBXLine,
      string a_sAddressPBXLine,
      out string[] a_arrGuidLine,
      out string[] a_arrLineName,
      out string[] a_arrLineAddress,
      out string[] a_arrProvider );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.InitVirtualLineN" )]
    int InitVirtualLineN( string[] a_arrGuidVirtualLine,
      bool[] a_arrOwner,
      bool[] a_arrPrimaryLineOnly,
      out Int32[] a_arrCountLines,
      out string[] a_arrGuidLine,
      out string[] a_arrLineName,
      out string[] a_arrLineAddress,
      out string[] a_arrProvider,
      out Int32[] a_arrErrorID );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.DeinitVirtualLine" )]
    int DeinitVirtualLine( string a_guidVirtualLine );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.DeinitVirtualLineN" )]
    int DeinitVirtualLineN( string[] a_arrGuidVirtualLine );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetPBXLineInfo" )]
    int GetPBXLineInfo( string a_guidLine,
      out string a_sLineName,
      out string a_sLineAddress,
      out string a_sProvider,
      out string a_guidDialParam,
      out Int32 a_tDialParamModifyTime );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetPBXLineInfoN" )]
    int GetPBXLineInfoN( string[] a_arrGuidLine,
      out string[] a_arrLineName,
      out string[] a_arrLineAddress,
      out string[] a_arrProvider,
      out string[] a_arrGuidDialParam,
      out Int32[] a_arrDialParamModifyTime );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.OpenLine" )]
    int OpenLine( string a_guidVirtualLine,
      string a_guidLine,
      int a_nEventFilter,
      int a_nLineChangeFilter,
      int a_nPhoneChangeFilter,
      int a_nFeatureFilter,
      int a_nAgentChangeFilter,
      int a_nCallChangeFilter,
      int a_nCallInfoFilter,
      int a_nCallNumberFilter,
      string a_sAsyncData );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.OpenLineN" )]
    int OpenLineN( string[] a_arrGuidVirtualLine,
      string[] a_arrGuidLine,
      int[] a_arrEventFilter,
      int[] a_arrLineChangeFilter,
      int[] a_arrPhoneChangeFilter,
      int[] a_arrFeatureFilter,
      int[] a_arrAgentChangeFilter,
      int[] a_arrCallChangeFilter,
      int[] a_arrCallInfoFilter,
      int[] a_arrCallNumberFilter,
      string[] a_arrAsyncData,
      out int[] a_arrErrorID );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.CloseLine" )]
    int CloseLine( string a_guidVirtualLine,
      string a_guidLine );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.CloseLineN" )]
    int CloseLineN( string[] a_arrGuidVirtualLine,
      string[] a_arrGuidLine );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.UpdateLine" )]
    int UpdateLine( string a_guidVirtualLine,
      string a_guidLine,
      int a_nEventFilter,
      int a_nLineChangeFilter,
      int a_nPhoneChangeFilter,
      int a_nFeatureFilter,
      int a_nAgentChangeFilter,
      int a_nCallChangeFilter,
      int a_nCallInfoFilter,
      int a_nCallNumberFilter,
      string a_sAsyncData );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.UpdateLineN" )]
    int UpdateLineN( string[] a_arrGuidVirtualLine,
      string[] a_arrGuidLine,
      int[] a_arrEventFilter,
      int[] a_arrLineChangeFilter,
      int[] a_arrPhoneChangeFilter,
      int[] a_arrFeatureFilter,
      int[] a_arrAgentChangeFilter,
      int[] a_arrCallChangeFilter,
      int[] a_arrCallInfoFilter,
      int[] a_arrCallNumberFilter,
      string[] a_arrAsyncData,
      out int[] a_arrErrorID );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetLineCaps" )]
    int GetLineCaps( string a_guidVirtualLine,
      string a_guidLine,
      out string a_sStringStream );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetLineCapsN" )]
    int GetLineCapsN( string[] a_arrGuidVirtualLine,
      string[] a_arrGuidLine,
      out string[] a_arrStringStream );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.MakeCall" )]
    int MakeCall( string a_guidVirtualLine,
      string a_guidLine,
      string a_guidNewCall,
      string a_sNumber,
      bool a_bIncognito,
      string a_sUserUserInfo,
      string a_sCallData,
      string a_sAsyncData );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.MakePredictiveCall" )]
    int MakePredictiveCall( string a_guidVirtualLine,
      string a_guidLine,
      string a_guidNewCall,
      string a_sNumberA,
      string a_sNumberB,
      bool a_bIncognito,
      string a_sUserUserInfo,
      string a_sCallData,
      string a_sAsyncData );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.MakeAssistedCall" )]
    int MakeAssistedCall( string a_guidVirtualLine,
      string a_guidLine,
      string a_guidNewCall,
      string a_sNumberA,
      string a_sNumberB,
      string a_sNumberCLIP,
      int a_nAssistedDialFlags,
      int a_secondsAssistedDialTimeout,
      string a_sUserUserInfo,
      string a_sCallData,
      string a_sAsyncData );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.SetCallInfo" )]
    int SetCallInfo( string a_guidVirtualLine,
      string a_guidLine,
      string a_guidCall,
      int a_nType,
      string a_sValue,
      string a_sAsyncData );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.Dial" )]
    int Dial( string a_guidVirtualLine,
      string a_guidLine,
      string a_guidCall,
      string a_sNumber,
      string a_sAsyncData );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.Drop" )]
    int Drop( string a_guidVirtualLine,
      string a_guidLine,
      string a_guidCall,
      string a_sUserUserInfo,
      string a_sAsyncData );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.Pickup" )]
    int Pickup( string a_guidVirtualLine,
      string a_guidLine,
      string a_guidCall,
      string a_sAsyncData );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.Complete" )]
    int Complete( string a_guidVirtualLine,
      string a_guidLine,
      string a_guidCall,
      int a_nMode,
      string a_sUserUserInfo,
      string a_sOptions,
      string a_sAsyncData );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.SetFeature" )]
    int SetFeature( string a_guidVirtualLine,
      string a_guidLine,
      int a_nFeature,
      int a_nState,
      string a_sData,
      string a_sAsyncData );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.Transfer" )]
    int Transfer( string a_guidVirtualLine,
      string a_guidLine,
      string a_guidCall,
      int a_nMode,
      string a_sOptions,
      string a_sAsyncData
      );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.TransferToCall" )]
    int TransferToCall( string a_guidVirtualLine,
      string a_guidLine,
      string a_guidCall,
      string a_guidNewCall,
      string a_guidNewConfCall,
      int a_nMode,
      string a_guidCallTarget,
      string a_sCallData,
      string a_sOptions,
      string a_sAsyncData
      );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.TransferToNumber" )]
    int TransferToNumber( string a_guidVirtualLine,
      string a_guidLine,
      string a_guidCall,
      string a_guidNewCall,
      string a_guidNewConfCall,
      int a_nMode,
      string a_sNumberTarget,
      bool a_bIncognito,
      string a_sUserUserInfo,
      string a_sCallData,
      string a_sOptions,
      string a_sAsyncData
      );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.TransferToTarget" )]
    int TransferToTarget( string a_guidVirtualLine,
      string a_guidLine,
      string a_guidCall,
      int a_nMode,
      string a_sTarget,
      string a_sOptions,
      string a_sAsyncData
      );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.LinePickup" )]
    int LinePickup( string a_guidVirtualLine,
      string a_guidLine,
      string a_guidNewCall,
      int    a_nFlags,
      string a_sTarget,
      string a_sUserUserInfo,
      string a_sCallData,
      string a_sAsyncData );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.AuxSrvUpdateEventsServer" )]
    int AuxSrvUpdateEventsServer(
        int[] a_arrEventIds
      , int a_nFlags
      );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.AuxSrvUpdateEventsClient" )]
    int AuxSrvUpdateEventsClient(
        int[] a_arrEventIds
      , string[] a_arrKeys
      , int a_nFlags
      );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.AuxSrvFireEvents" )]
    int AuxSrvFireEvents(
        int[] a_arrEventIds
      , string[] a_arrKeys
      , enumAuxSrvFlags[] a_arrFlags
      , string[] a_arrData
      );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.AgentLogin" )]
    int AgentLogin( string a_guidVirtualLine,
      string a_guidLine,
      string a_sAgentID,
      string a_sAgentPIN,
      string a_sOptions,
      string a_sAsyncData );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.AgentLogoff" )]
    int AgentLogoff( string a_guidVirtualLine,
      string a_guidLine,
      string a_sAgentID,
      string a_sOptions,
      string a_sAsyncData );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.SetAgentState" )]
    int SetAgentState( string a_guidVirtualLine,
      string a_guidLine,
      string a_sAgentID,
      int a_nNewState,
      string a_sOptions,
      string a_sAsyncData );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.SetUserMainLine" )]
    int SetUserMainLine( string a_guidVirtualLine,
      string a_sOptions,
      out string a_guidVirtualMainLine );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GenerateDigits" )]
    int GenerateDigits( string a_guidVirtualLine,
      string a_guidLine,
      string a_guidCall,
      string a_sNumber,
      string a_sOptions,
      string a_sAsyncData
      );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.ClearCall" )]
    int ClearCall( string a_guidVirtualLine,
      string a_guidLine,
      string a_guidCall,
      string a_sUserUserInfo,
      string a_sOptions,
      string a_sAsyncData
      );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.SetupConference" )]
    int SetupConference( string a_guidVirtualLine,
      string a_guidLine,
      ATTSetupConference a_data,
      string a_sOptions,
      string a_sAsyncData );

    #region Refactored Softphone Functions

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.OpenSoftphone" )]
    int OpenSoftphone( string a_guidVirtualLine
    , string a_guidLine
    , string a_softphoneClass
    , string a_softphoneConfig
    , string a_sOptions
    , string a_sAsyncData
    );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.SetSoftphoneConfig" )]
    int SetSoftphoneConfig( string a_guidVirtualLine
    , string a_guidLine
    , string a_softphoneClass
    , string a_softphoneConfig
    , string a_sOptions
    , string a_sAsyncData
    );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.CloseSoftphone" )]
    int CloseSoftphone( string a_guidVirtualLine
    , string a_guidLine
    , string a_sOptions
    );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetSoftphoneData" )]
    int GetSoftphoneData(
      string a_guidVirtualLine
    , string a_guidLine
    , string a_dataClass
    , long a_dataId
    , out ATTSoftphoneData a_data
    );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.SetSoftphoneData" )]
    int SetSoftphoneData(
      string a_guidVirtualLine
    , string a_guidLine
    , ATTSoftphoneData a_data
    , string a_sAsyncData
    );

    #endregion

    #region Multi Phone Softphone Functions

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.OpenSoftphoneX" )]
    int OpenSoftphoneX( ATGuid a_guidPhone
    , string a_guidVirtualLine
    , string a_guidLine
    , string a_softphoneClass
    , string a_softphoneConfig
    , string a_sOptions
    , string a_sAsyncData
    );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.SetSoftphoneConfigX" )]
    int SetSoftphoneConfigX( ATGuid a_guidPhone
    , string a_guidVirtualLine
    , string a_guidLine
    , string a_softphoneClass
    , string a_softphoneConfig
    , string a_sOptions
    , string a_sAsyncData
    );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.CloseSoftphoneX" )]
    int CloseSoftphoneX( ATGuid a_guidPhone
    , string a_guidVirtualLine
    , string a_guidLine
    , string a_sOptions
    );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetSoftphoneDataX" )]
    int GetSoftphoneDataX(
      ATGuid a_guidPhone
    , string a_guidVirtualLine
    , string a_guidLine
    , string a_dataClass
    , long a_dataId
    , string a_sOptions
    , out ATTSoftphoneData a_data
    );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.SetSoftphoneDataX" )]
    int SetSoftphoneDataX(
      ATGuid a_guidPhone
    , string a_guidVirtualLine
    , string a_guidLine
    , ATTSoftphoneData a_data
    , string a_sOptions
    , string a_sAsyncData
    );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetSoftphoneStunTurn" )]
    int GetSoftphoneStunTurn(
      ATGuid a_guidPhone
    , string a_guidVirtualLine
    , string a_guidLine
    , string a_sOptions
    , out ATUri[] a_stunTurnUris
    );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetSoftphoneDiagnostics" )]
    int GetSoftphoneDiagnostics(
      ATGuid a_guidPhone
    , string a_guidVirtualLine
    , string a_guidLine
    , string a_guidCall
    , string a_sOptions
    , out (DateTime timeStamp, string json)[] a_diagnostics
    );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.SoftphoneKeepAlive" )]
    int SoftphoneKeepAlive(
      ATGuid a_guidPhone
    , string a_guidVirtualLine
    , string a_guidLine
    , string a_sOptions
    );

    #endregion

    #region Fmc functions

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetFmcDevice" )]
    int GetFmcDevice(
      string a_guidVirtualLine
    , out Tuple<ATTFmcDeviceTypes, bool> a_activeDevice
    );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetFmcDevice2" )]
    int GetFmcDevice(
      string a_guidVirtualLine
    , out ATTFmcDeviceSelection a_activeDevice
    );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.SetFmcDevice" )]
    int SetFmcDevice(
      string a_guidVirtualLine
    , ATTFmcDeviceTypes a_fmcDevice
    , bool? a_followMe
    , string a_sSetUserMainLine
    , string a_sOptions
    , out Tuple<ATTFmcDeviceTypes, bool> a_activeDevice
    , out ATGuid? a_guidVirtualMainLine
    , string a_sAsyncData
    );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.SetFmcDevice2" )]
    int SetFmcDevice(
      string a_guidVirtualLine
    , ATTFmcDeviceSelection a_fmcDevice
    , string a_sSetUserMainLine
    , string a_sOptions
    , out ATTFmcDeviceSelection a_activeDevice
    , out ATGuid? a_guidVirtualMainLine
    , string a_sAsyncData
    );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetFmcDeviceList" )]
    int GetFmcDeviceList(
      string a_guidVirtualLine
    , out ATTFmcDeviceList a_fmcDeviceList
    );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.SetFmcDeviceList" )]
    int SetFmcDeviceList(
      string a_guidVirtualLine
    , ATTFmcDeviceList a_fmcDeviceList
    , string a_sOptions
    , string a_sAsyncData
    );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.EnableFmcConfigEvents" )]
    int EnableFmcConfigEvents(
      ATTFmcConfigEvents a_eventFilter
    , string a_sOptions
    );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.GetSipSoftphoneData" )]
    int GetSipSoftphoneData(
      string a_guidVirtualLine
    , out ATTFmcSipSoftphoneData a_data
    );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.SetSipSoftphoneData" )]
    int SetSipSoftphoneData(
      string a_guidVirtualLine
    , ATTFmcSipSoftphoneData a_data
    , string a_sAsyncData
    );

    /// <summary>
    /// Callbackdispatcher->AsyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.EnableFmcSipSoftphoneConfigEvents" )]
    int EnableFmcSipSoftphoneConfigEvents(
      ATTFmcSipSoftphoneDataEvents a_eventFilter
    , string a_sOptions
    );

    #endregion

    /// <summary>
    /// Callbackdispatcher->SyncCallback
    /// </summary>
    [OperationContractAttribute( Name = "ITelephonyClient.InvokeMethod" )]
    int InvokeMethod(
      System.String[] a_arrPropName,
      System.String[] a_arrPropValue,
      System.String a_method,
      params object[] a_arguments );
    #endregion
  }

  /// <summary>
  /// the callback part of the client contract.
  /// </summary>
  [ServiceContract]
  [ServiceKnownType( typeof( ATGuid ) )]
  [ServiceKnownType( typeof( TelephonyEventBase ) )]
  [ATContract( typeof( ITelephonyClient ), IsCallback = true )]
  [ATWcfShieldExceptions( true )]
  public interface ITelephonyClientCallback
  {
    /// <summary>
    /// Callbackdispatcher->ASyncCallback/EventSynchronizationContext
    /// </summary>
    [OperationContract( Name = "ITelephonyClientCallback.OnTelephonyEvent", IsOneWay = true )]
    [ATDynamicCallbackInvokerOperationBehavior( SyncContextName = "ITelephonyClientCallback.OnTelephonyEvent" )]
    void OnTelephonyEvent( TelephonyEventBase[] a_events );

    /// <summary>
    /// Callbackdispatcher->ASyncCallback/EventSynchronizationContext
    /// </summary>
    [OperationContract( Name = "ITelephonyClientCallback.OnFmcDeviceChanged", IsOneWay = true )]
    [ATDynamicCallbackInvokerOperationBehavior( SyncContextName = "ITelephonyClientCallback.OnFmcDeviceEvent" )]
    void OnFmcDeviceChanged( ATGuid a_guidVirtualLine,
      Tuple<ATTFmcDeviceTypes, bool> a_activeDevice );

    /// <summary>
    /// Callbackdispatcher->ASyncCallback/EventSynchronizationContext
    /// </summary>
    [OperationContract( Name = "ITelephonyClientCallback.OnFmcDeviceChanged2", IsOneWay = true )]
    [ATDynamicCallbackInvokerOperationBehavior( SyncContextName = "ITelephonyClientCallback.OnFmcDeviceEvent" )]
    void OnFmcDeviceChanged( ATGuid a_guidVirtualLine
    , ATTFmcDeviceSelection a_activeDevice
    );

    /// <summary>
    /// Callbackdispatcher->ASyncCallback/EventSynchronizationContext
    /// </summary>
    [OperationContract( Name = "ITelephonyClientCallback.OnFmcDeviceListChanged", IsOneWay = true )]
    [ATDynamicCallbackInvokerOperationBehavior( SyncContextName = "ITelephonyClientCallback.OnFmcDeviceEvent" )]
    void OnFmcDeviceListChanged( ATGuid a_guidVirtualLine );

    /// <summary>
    /// Callbackdispatcher->ASyncCallback/EventSynchronizationContext
    /// </summary>
    [OperationContract( Name = "ITelephonyClientCallback.OnFmcSipSoftphoneDataChanged", IsOneWay = true )]
    [ATDynamicCallbackInvokerOperationBehavior( SyncContextName = "ITelephonyClientCallback.OnFmcSipSoftphoneDataEvent" )]
    void OnFmcSipSoftphoneDataChanged( ATGuid a_guidVirtualLine,
      ATTFmcSipSoftphoneData a_data
    );

    /// <summary>
    /// Callbackdispatcher->ASyncCallback/EventSynchronizationContext
    /// </summary>
    [OperationContract( Name = "ITelephonyClientCallback.OnSoftphoneData", IsOneWay = true )]
    [ATDynamicCallbackInvokerOperationBehavior( SyncContextName = "ITelephonyClientCallback.OnTelephonyEvent"
    , ExecutionQueueName = "ITelephonyClientCallback.OnSoftphoneDataQueue"
    )]
    void OnSoftphoneData( ATGuid a_guidVirtualLine
    , ATGuid a_guidLine
    , long a_eventId
    , ATTSoftphoneData a_data
    );
  }
}///namespace
#if XPTEL3_DISABLE_CS0618
#pragma warning restore CS0618 // Type or member is obsolete
#endif
