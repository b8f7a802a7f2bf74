using System;
using System.IO;
using System.Text;
using ProtoBuf;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol
{
    /// <summary>
    /// Encapsulates a message which is exchanged between client and server
    /// in order to invoke certain program sections on the server.
    /// </summary>
    [ProtoContract]
    public class MAPIMessageTask
    {
        /// <summary>
        /// the type of the message; a value of MAPITaskMessageType
        /// </summary>
        [ProtoMember(1, IsRequired = true)]
        public int MessageType { get; set; }

        /// <summary>
        /// never used
        /// </summary>
        [ProtoMember(2)]
        public int MessageFlags { get; set; }

        /// <summary>
        /// the expected result type of inbound command message
        /// </summary>
        [ProtoMember(3)]
        public int MessageResultType { get; set; }

        /// <summary>
        /// the general result of executing operations for inbound command message
        /// </summary>
        [ProtoMember(4)]
        public int MessageResult { get; set; }


        /// <summary>
        /// the value of data is a boolean; value depending on the message type
        /// </summary>
        [ProtoMember(5)]
        public bool BoolValue { get; set; }

        /// <summary>
        /// the value of data is an integer; value depending on the message type
        /// </summary>
        [ProtoMember(6)]
        public int IntValue { get; set; }

        /// <summary>
        /// the value of data is an UTF8 encoded ANSI string; value depending on the message type
        /// </summary>
        [ProtoMember(7)]
        public string StringValue { get; set; }

        /// <summary>
        /// the value of data is an UTF-16LE encoded UNI string; value depending on the message type
        /// </summary>
        [ProtoMember(8)]
        public string WStringValue { get; set; }



        /// <summary>
        /// A typed view over MessageType. Any int casts to the enum, including values that have no
        /// named member.
        /// </summary>
        public MAPITaskMessageType TaskMessageType
        {
            get
            {
                return (MAPITaskMessageType)this.MessageType;
            }

            set
            {
                this.MessageType = (int)value;
            }
        }


        /// <summary>
        /// A null task returns false. A serializer exception is swallowed and returns false,
        /// leaving serializedTask null.
        /// </summary>
        public static bool Serialize(MAPIMessageTask msgTask, out byte[] serializedTask)
        {
            bool succeeded = false;

            serializedTask = null;

            if (msgTask == null) { return false; }

            var stream = new MemoryStream();

            try
            {
                ProtoBuf.Serializer.Serialize<MAPIMessageTask>(stream, msgTask);
                serializedTask = stream.ToArray();
                succeeded = true;
            }
            catch (Exception)
            {
                succeeded = false;
            }

            return succeeded;
        }

        public byte[] Serialize()
        {
            byte[] serializedTask = null;

            if (Serialize(this, out serializedTask))
            {
                return serializedTask;
            }

            return null;
        }


        /// <summary>
        /// Returns false and leaves msgTask null for null input, malformed bytes or a null result.
        /// MessageType is required, so the check for that field decides whether an empty buffer is
        /// accepted.
        /// </summary>
        public static bool Deserialize(byte[] serializedTask, out MAPIMessageTask msgTask)
        {
            msgTask = null;

            if (serializedTask == null) { return false; }

            bool succeeded = false;

            try
            {
                var stream = new MemoryStream(serializedTask);
                stream.Seek(0, SeekOrigin.Begin);

                msgTask = Serializer.Deserialize<MAPIMessageTask>(stream);

                if (msgTask != null)
                {
                    succeeded = true;
                }

            }
            catch (Exception)
            {
                succeeded = false;
            }

            return succeeded;
        }

        public static MAPIMessageTask Deserialize(byte[] serializedTask)
        {
            MAPIMessageTask msgTask = null;

            if (Deserialize(serializedTask, out msgTask)) { return msgTask; }

            return null;
        }



        /// <summary>
        /// All fields are value types or strings, so this member-wise copy shares no mutable state
        /// with the original.
        /// </summary>
        public MAPIMessageTask Clone()
        {
            var newTask = new MAPIMessageTask()
            {
                MessageType = this.MessageType,
                MessageFlags = this.MessageFlags,
                MessageResultType = this.MessageResultType,
                MessageResult = this.MessageResult,
                BoolValue = this.BoolValue,
                IntValue = this.IntValue,
                StringValue = this.StringValue,
                WStringValue = this.WStringValue,
            };

            return newTask;
        }

        public string ToDisplayString()
        {
            return toDisplayString(this);
        }

        private static string toDisplayString(MAPIMessageTask msgTask)
        {
            var sb = new StringBuilder();

            sb.AppendLine();

            // Numeric fields are printed as raw ints, not as enum names.
            string s = String.Format("Message type: {0}", msgTask.MessageType);
            sb.AppendLine(s);

            s = String.Format("Message flags: {0}", msgTask.MessageFlags);
            sb.AppendLine(s);

            s = String.Format("Message result type: {0}", msgTask.MessageResultType);
            sb.AppendLine(s);

            s = String.Format("Message result: {0}", msgTask.MessageResult);
            sb.AppendLine(s);


            s = String.Format("Bool value: {0}", msgTask.BoolValue);
            sb.AppendLine(s);

            s = String.Format("Int value: {0}", msgTask.IntValue);
            sb.AppendLine(s);

            s = String.Format("String value: {0}", toDisplayString(msgTask.StringValue));
            sb.AppendLine(s);

            s = String.Format("WString value: {0}", toDisplayString(msgTask.WStringValue));
            sb.AppendLine(s);

            return sb.ToString();
        }

        private static string toDisplayString(string s)
        {
            if (s == null) { return "<null>"; }
            // At this point s is non-null, so this check matches only the empty string.
            if (string.IsNullOrEmpty(s)) { return "<empty>"; }

            return s;
        }

    }
}
