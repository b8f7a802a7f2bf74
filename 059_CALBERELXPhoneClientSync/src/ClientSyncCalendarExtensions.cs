/*
 * Converts ClientSyncCalendarUserData to and from a Base64 string of its DataContractSerializer
 * XML, a format separate from the class's own ToXml. The string methods log failures and return
 * null. The generic byte helpers catch nothing, so their exceptions reach the caller.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.ClientSync.Calendar;
using System;
using System.IO;
using System.Runtime.Serialization;

namespace CALBEREL.XPhone.ClientSync
{
    public static class ClientSyncCalendarExtensions
    {
        /// <summary>
        /// A null object returns null without logging. A serialization failure is logged and also
        /// returns null, so null alone does not tell the two cases apart.
        /// </summary>
        public static string Serialize(this ClientSyncCalendarUserData userData, IATLog a_logger)
        {
            if (userData == null)
            {
                return null;
            }

            IATLog log = ATLogVerifier.Verify(a_logger);

            try
            {
                byte[] serializedObj = ClientSyncCalendarExtensions.SerializeT(userData);
                return Convert.ToBase64String(serializedObj);
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }

            return null;
        }

        public static string Serialize(this ClientSyncCalendarUserData userData)
        {
            return Serialize(userData, null);
        }

        /// <summary>
        /// The instance it is called on is never read, so it can be called on a null reference; the
        /// result is a new object or null. Invalid Base64 or unreadable XML is logged and gives
        /// null.
        /// </summary>
        public static ClientSyncCalendarUserData Deserialize(this ClientSyncCalendarUserData userData, string sUserData, IATLog a_logger)
        {
            if (String.IsNullOrEmpty(sUserData))
            {
                return null;
            }

            IATLog log = ATLogVerifier.Verify(a_logger);

            try
            {
                byte[] decodedBytes = Convert.FromBase64String(sUserData);
                ClientSyncCalendarUserData serializedObj = ClientSyncCalendarExtensions.DeserializeT<ClientSyncCalendarUserData>(decodedBytes);

                return serializedObj;
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }

            return null;
        }

        public static ClientSyncCalendarUserData Deserialize(this ClientSyncCalendarUserData userData, string sUserData)
        {
            return Deserialize(userData, sUserData, null);
        }

        public static byte[] SerializeT<T>(T obj)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                serializer.WriteObject(memoryStream, obj);

                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// A null array makes the MemoryStream constructor throw, and data that does not match T
        /// throws from ReadObject.
        /// </summary>
        public static T DeserializeT<T>(byte[] serializedObj)
        {
            var obj = default(T);

            using (MemoryStream memoryStream = new MemoryStream(serializedObj))
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                obj = (T)serializer.ReadObject(memoryStream);
            }


            return obj;
        }
    }
}
