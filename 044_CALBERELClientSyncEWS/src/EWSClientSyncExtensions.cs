/*
 * Extension helpers for EWSCalendarUserData: a check of the fields needed for Office 365 use, and
 * a Base64 text form built from DataContractSerializer output. Serialize and Deserialize wrap the
 * generic SerializeT and DeserializeT and turn exceptions into a logged error and a null result.
 */
using CALBEREL.Atlas.Log;
using System;
using System.IO;
using System.Runtime.Serialization;

namespace CALBEREL.ClientSync.EWS
{
    public static class EWSClientSyncExtensions
    {
        /// <summary>
        /// Needs a non-blank Email and TenantId; unlike AreUserSettingsValid, it doesn't look at
        /// UserGuid.
        /// </summary>
        public static bool AreO365DataValid(this EWSCalendarUserData userData)
        {
            if (userData == null)
            {
                return false;
            }
            if (String.IsNullOrWhiteSpace(userData.Email))
            {
                return false;
            }
            if (String.IsNullOrWhiteSpace(userData.TenantId))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Encodes the serializer's XML bytes as Base64, so the result is a single line of text;
        /// null input returns null without logging.
        /// </summary>
        public static string Serialize(this EWSCalendarUserData userData, IATLog a_logger)
        {
            if (userData == null)
            {
                return null;
            }

            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {
                return Convert.ToBase64String(SerializeT<EWSCalendarUserData>(userData));
            }
            catch (System.Exception ex)
            {
                logger.ERROR(ex);
            }

            return null;
        }

        public static string Serialize(this EWSCalendarUserData userData)
        {
            return Serialize(userData, null);
        }

        /// <summary>
        /// The instance the method is called on is not read, so the result is a new object built
        /// only from sUserData. Null or empty text, bad Base64 and serializer errors all give null.
        /// </summary>
        public static EWSCalendarUserData Deserialize(this EWSCalendarUserData userData, string sUserData, IATLog a_logger)
        {
            if (String.IsNullOrEmpty(sUserData))
            {
                return null;
            }

            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {
                return DeserializeT<EWSCalendarUserData>(Convert.FromBase64String(sUserData));
            }
            catch (System.Exception ex)
            {
                logger.ERROR(ex);
            }

            return null;
        }

        public static EWSCalendarUserData Deserialize(this EWSCalendarUserData userData, string sUserData)
        {
            return Deserialize(userData, sUserData, null);
        }

        public static byte[] SerializeT<T>(T obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // The using block disposes the stream after ToArray has copied its contents.
                DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                serializer.WriteObject(ms, obj);

                return ms.ToArray();
            }
        }

        public static T DeserializeT<T>(byte[] serializedObj)
        {
            T myobj = default(T);
            // Exceptions from bad input propagate to the caller; the stream wraps the given array
            // and is disposed after ReadObject.
            using (MemoryStream ms = new MemoryStream(serializedObj))
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                myobj = (T)serializer.ReadObject(ms);
            }
            return myobj;
        }
    }
}
