/*
 * Carries a list of task messages in one protobuf-net message, with the same type, flags, result
 * type and result header fields as a single MAPIMessageTask. The static Serialize and Deserialize
 * methods convert it to and from bytes, reporting failure with false and a null output. The
 * instance and single-argument overloads return the bytes or the object, or null. Clone copies the
 * header fields and shares the list. ToDisplayString prints the header and then each task through
 * MAPIMessageTask.ToDisplayString.
 */
using System;
using System.Collections.Generic;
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
    public class MAPIMessageTaskList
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
        /// list of messages where each instance has the same format and type as MAPIMessageTask
        /// </summary>
        [ProtoMember(5)]
        public List<MAPIMessageTask> ResultList { get; set; }



        /// <summary>
        /// A null list object or any protobuf-net exception gives false and a null array; the
        /// exception is discarded.
        /// </summary>
        public static bool Serialize(MAPIMessageTaskList msgTasks, out byte[] serializedTasks)
        {
            bool succeeded = false;

            serializedTasks = null;

            if (msgTasks == null) { return false; }

            var stream = new MemoryStream();

            try
            {
                ProtoBuf.Serializer.Serialize<MAPIMessageTaskList>(stream, msgTasks);
                serializedTasks = stream.ToArray();
                succeeded = true;
            }
            catch (Exception)
            {
                succeeded = false;
            }

            return succeeded;
        }

        /// <summary>
        /// Returns null instead of throwing when serialization fails.
        /// </summary>
        public byte[] Serialize()
        {
            byte[] serializedTasks = null;

            if (Serialize(this, out serializedTasks))
            {
                return serializedTasks;
            }

            return null;
        }


        /// <summary>
        /// Gives false for null input, a parse exception, or a null result; after an exception,
        /// msgTasks stays null.
        /// </summary>
        public static bool Deserialize(byte[] serializedTasks, out MAPIMessageTaskList msgTasks)
        {
            msgTasks = null;

            if (serializedTasks == null) { return false; }

            bool succeeded = false;

            try
            {
                var stream = new MemoryStream(serializedTasks);
                stream.Seek(0, SeekOrigin.Begin);

                msgTasks = Serializer.Deserialize<MAPIMessageTaskList>(stream);

                if (msgTasks != null)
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

        public static MAPIMessageTaskList Deserialize(byte[] serializedTasks)
        {
            MAPIMessageTaskList msgTasks = null;

            if (Deserialize(serializedTasks, out msgTasks)) { return msgTasks; }

            return null;
        }


        /// <summary>
        /// Shallow copy: the copy refers to the same ResultList and the same task objects, so
        /// changes made through either one are seen by both.
        /// </summary>
        public MAPIMessageTaskList Clone()
        {
            var newTasks = new MAPIMessageTaskList()
            {
                MessageType = this.MessageType,
                MessageFlags = this.MessageFlags,
                MessageResultType = this.MessageResultType,
                MessageResult = this.MessageResult,
                ResultList = this.ResultList,
            };

            return newTasks;
        }


        public string ToDisplayString()
        {
            return toDisplayString(this);
        }

        private static string toDisplayString(MAPIMessageTaskList msgTasks)
        {
            var sb = new StringBuilder();

            sb.AppendLine();

            string s = String.Format("Message type: {0}", msgTasks.MessageType);
            sb.AppendLine(s);

            s = String.Format("Message flags: {0}", msgTasks.MessageFlags);
            sb.AppendLine(s);

            s = String.Format("Message result type: {0}", msgTasks.MessageResultType);
            sb.AppendLine(s);

            s = String.Format("Message result: {0}", msgTasks.MessageResult);
            sb.AppendLine(s);

            // A null list prints <null>, followed by a blank line from the embedded \n.
            if (msgTasks.ResultList == null)
            {
                s = String.Format("ResultList: <null>\n");
                sb.AppendLine(s);
            }
            else
            {
                int index = 0;
                foreach (var msgTask in msgTasks.ResultList)
                {
                    // Calls the MAPIMessageTask overload below, which returns null for a null
                    // entry; such entries are skipped without advancing index.
                    string v = toDisplayString(msgTask);
                    if (v == null) { continue; }

                    sb.AppendLine();


                    // The label is written before the task's text and again right after it; the
                    // following AppendLine ends that line.
                    s = String.Format("Task message ({0})", index);
                    sb.AppendLine(s);

                    sb.Append(v);

                    sb.Append(s);

                    sb.AppendLine();

                    index++;
                }
            }

            return sb.ToString();
        }


        /// <summary>
        /// Returning null rather than a marker is what lets the loop above skip null tasks.
        /// </summary>
        private static string toDisplayString(MAPIMessageTask msgTask)
        {
            if (msgTask == null) { return null; }

            return msgTask.ToDisplayString();
        }


        /// <summary>
        /// Null gives &lt;null&gt;, an empty string gives &lt;empty&gt;, and other strings pass
        /// through unchanged.
        /// </summary>
        private static string toDisplayString(string s)
        {
            if (s == null) { return "<null>"; }
            if (string.IsNullOrEmpty(s)) { return "<empty>"; }

            return s;
        }

    }
}
