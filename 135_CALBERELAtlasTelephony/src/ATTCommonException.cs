using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.Security;


namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// Telefonie-Ausnahmebehandlung.
    /// </summary>
    /// <remarks>
    /// Bietet auch verschiedene Möglichkeiten der Ableitung von COMException-Ausnahmen durch Uebersetzung von ApiTel-HResult-Codes.
    /// </remarks>
    [Serializable]
    public class ATTCommonException : ATTException
    {
        // Seit 8.4: ^(Tel)^ ATTCommonException / TelephonyExport.ATTCommonCltException erhielt zusätzlich
        // die Eigenschaften "IsLocalized" (Boolean), "MessageData" (String), zur
        // besseren Fehlerausgabe.
        private const byte m_streamVersion = 1;

        /// <summary>Pauschale Fehlernummer. (<see cref="enumTelErrors"/>)</summary>
        private int m_code;

        /// <inheritdoc cref="ATTCommonException"/>
        public ATTCommonException() { }

        /// <inheritdoc cref="ATTCommonException"/>
        public ATTCommonException(Exception a_innerException) : base(a_innerException) { }

        /// <inheritdoc cref="ATTCommonException"/>
        public ATTCommonException(enumTelErrors a_code)
        {
            Code = a_code;
        }

        /// <inheritdoc cref="ATTCommonException"/>
        public ATTCommonException(ATResourceString a_message)
            : base(a_message)
        { }

        /// <inheritdoc cref="ATTCommonException"/>
        public ATTCommonException(string a_message)
            : base(a_message)
        { }

        /// <inheritdoc cref="ATTCommonException"/>
        public ATTCommonException(enumTelErrors a_code, ATResourceString a_message)
            : base(a_message)
        {
            Code = a_code;
        }

        /// <inheritdoc cref="ATTCommonException"/>
        public ATTCommonException(enumTelErrors a_code, string a_message)
            : base(a_message)
        {
            Code = a_code;
        }

        /// <inheritdoc cref="ATTCommonException"/>
        public ATTCommonException(ATResourceString a_message, Exception a_innerException)
            : base(a_message, a_innerException)
        { }

        /// <inheritdoc cref="ATTCommonException"/>
        public ATTCommonException(string a_message, Exception a_innerException)
            : base(a_message, a_innerException)
        { }

        /// <inheritdoc cref="ATTCommonException"/>
        public ATTCommonException(enumTelErrors a_code, ATResourceString a_message, Exception a_innerException)
            : base(a_message, a_innerException)
        {
            Code = a_code;
        }

        /// <inheritdoc cref="ATTCommonException"/>
        public ATTCommonException(enumTelErrors a_code, string a_message, Exception a_innerException)
            : base(a_message, a_innerException)
        {
            Code = a_code;
        }

        /// <inheritdoc cref="ATTCommonException"/>
        public ATTCommonException(COMException a_comException) : base(a_comException.Message, a_comException)
        {
            // The COM message becomes the message and the COM exception is kept as the inner
            // exception; the code is taken from its HRESULT.
            Code = TelErrorFromException(a_comException);
        }

        /// <inheritdoc cref="ATTCommonException"/>
        protected ATTCommonException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
        {
            // Streams written before the version key existed have no "ver" entry; GetByte then
            // throws, and the catch leaves the version at 0 so those streams still load.
            byte nVersion = 0;
            try
            {
                nVersion = a_info.GetByte("ver");
            }
            catch
            {
                // ignore
            }

            // The code is read from the stream on every version; only "localized" and "mdata"
            // depend on version 1 or later, so older streams leave IsLocalized false and
            // MessageData null.
            m_code = a_info.GetInt32("TelError");
            if (nVersion >= 1)
            {
                IsLocalized = a_info.GetBoolean("localized");
                MessageData = a_info.GetString("mdata");
            }
        }

        /// <inheritdoc cref="ATTCommonException"/>
        public override void GetObjectData(SerializationInfo a_info, StreamingContext a_context)
        {
            base.GetObjectData(a_info, a_context);

            a_info.AddValue("TelError", m_code);
            // The version written here must be raised whenever a key is added, so the reading
            // constructor can tell which keys are present.
            a_info.AddValue("ver", m_streamVersion);
            a_info.AddValue("localized", IsLocalized);
            a_info.AddValue("mdata", this.MessageData);
        }

        /// <inheritdoc cref="enumTelErrors"/>
        public enumTelErrors Code
        {
            set
            {
                // The code is stored as int so serialization writes a plain Int32 under "TelError"
                // and does not depend on the enum type.
                m_code = (int)value;
            }
            get
            {
                return (enumTelErrors)m_code;
            }
        }


        // Seit 8.4: ^(Tel)^ ATTCommonException / TelephonyExport.ATTCommonCltException erhielt zusätzlich
        // die Eigenschaften "IsLocalized" (Boolean), "MessageData" (String), zur
        // besseren Fehlerausgabe.

        /// <summary>Flag ob Meldung (<see cref="Exception.Message"/>) bereits in Anwendersprache übersetzt wurde.</summary>
        public bool IsLocalized { get; set; }

        /// <summary>Zusätzliche Daten, die möglicherweise als Parameter in die Meldung <see cref="Exception.Message"/> übernommen wurden.</summary>
        public string MessageData { get; set; }


        /// <summary>
        /// Liefert enumTelErrors-Code einer bekannten TelPE-.NET-Exception.
        /// </summary>
        /// <param name="a_ex"></param>
        /// <returns>Darstellung ohne nochmaligen Versuch der Lokalisierung.</returns>
        public static enumTelErrors TelErrorFromException( Exception a_ex )
        {
            return TelErrorFromException(a_ex, enumTelErrors.TEL_ERROR_FAILED);
        }

        /// <summary>
        /// Liefert enumTelErrors-Code einer bekannten TelPE-.NET-Exception.
        /// </summary>
        /// <param name="a_ex"></param>
        /// <param name="a_nDefaultError">Rückgabe der Default-Error bei Exception.</param>
        /// <returns>Darstellung ohne nochmaligen Versuch der Lokalisierung.</returns>
        public static enumTelErrors TelErrorFromException( Exception a_ex, enumTelErrors a_nDefaultError )
        {
            {
                // An ATTCommonException already carries its code, so it is returned unchanged and
                // is not mapped again.
                ATTCommonException oCommon = a_ex as ATTCommonException;
                if( oCommon != null )
                    return oCommon.Code;
            }
            {
                COMException oCom = a_ex as COMException;
                if( oCom != null )
                    return TelErrorFromHResult(oCom.ErrorCode, a_nDefaultError);
            }

            // Both security exception types collapse to SecurityError; any other exception type
            // gets the caller's default.
            if (a_ex is ATTSecurityException || a_ex is ATSecurityException)
                return enumTelErrors.TEL_ERROR_SEC_DENIED;

            return a_nDefaultError;
        }

        /// <summary>
        /// Uebersetzt HResult eines TelPE-.NET-API-Fehlers in TEL-Fehlercode.
        /// </summary>
        /// <param name="a_nHResult"><see cref="ExternalException.ErrorCode"/></param>
        /// <returns>Ergebnis oder <see cref="enumTelErrors.TEL_ERROR_FAILED"/>.</returns>
        private static enumTelErrors TelErrorFromHResult( int a_nHResult )
        {
            return TelErrorFromHResult(a_nHResult, enumTelErrors.TEL_ERROR_FAILED);
        }

        /// <summary>
        /// Uebersetzt HResult eines TelPE-.NET-API-Fehlers in TEL-Fehlercode.
        /// </summary>
        /// <param name="a_nHResult"><see cref="ExternalException.ErrorCode"/></param>
        /// <param name="a_nDefaultError">Rückgabe der Default-Error bei Exception.</param>
        /// <returns></returns>
        private static enumTelErrors TelErrorFromHResult( int a_nHResult, enumTelErrors a_nDefaultError )
        {
            //NTDLL.DLL-Fehler?
            uint nResult = (uint)a_nHResult;
            // Only HRESULTs with failure bit and FACILITY_ITF (high word 0x8004) are mapped; any
            // other facility or a success code returns the default.
            if( ( nResult & 0xFFFF0000 ) != 0x80040000 )
                return a_nDefaultError;

            //AT T Error?
            nResult -= 0x80040000;
            // The code range 512..912 maps to error values 0..400; for example 0x80040205 gives
            // 0x205 = 517 and then error 5. Codes outside this range return the default.
            if( nResult < 512 || nResult > 912 )
                return a_nDefaultError;

            return (enumTelErrors)( nResult - 512 );
        }
    }
}
