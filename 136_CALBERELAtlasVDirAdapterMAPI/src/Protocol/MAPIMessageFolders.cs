/*
 * Holds one folder of a message store, with its entry ids as hex strings, its parent and its
 * subfolders, so a whole folder tree can travel as one protobuf-net message. The static Serialize
 * and Deserialize methods turn an instance into bytes and back, reporting failure through a bool
 * and a null output. The instance and single-argument overloads wrap them and return the bytes or
 * the object, or null. Clone makes a new top-level object that still shares the parent object and
 * the subfolder list. ToDisplayString walks the tree recursively and builds a labelled text dump.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ProtoBuf;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol
{
    /// <summary>
    /// Encapsulates the folder information retrieved from an outlook store.
    /// </summary>
    [ProtoContract]
    public class MAPIMessageFolders
    {
        /// <summary>
        /// IsRequired makes protobuf-net write fields 1 to 3 even when they hold 0, so the default
        /// value is sent explicitly.
        /// </summary>
        [ProtoMember(1, IsRequired = true)]
        public int ObjectType { get; set; }

        [ProtoMember(2, IsRequired = true)]
        public int FolderType { get; set; }

        [ProtoMember(3, IsRequired = true)]
        public int ContainerType { get; set; }

        [ProtoMember(4)]
        public bool HasSubfolders { get; set; }

        [ProtoMember(5)]
        public string ProviderName { get; set; }

        [ProtoMember(6)]
        public string ContainerClass { get; set; }

        [ProtoMember(7)]
        public string DisplayName { get; set; }


        /// <summary>
        /// the name of the profile (profile section) where the store resides
        /// </summary>
        [ProtoMember(8)]
        public string ProfileName { get; set; }


        /// <summary>
        /// PR_PARENT_ENTRYID as hex string
        /// </summary>
        [ProtoMember(9)]
        public string hexParentEntryId { get; set; }

        /// <summary>
        /// PR_STORE_ENTRYID as hex string
        /// </summary>
        [ProtoMember(10)]
        public string hexStoreEntryId { get; set; }

        /// <summary>
        /// PR_ENTRYID as hex string
        /// </summary>
        [ProtoMember(11)]
        public string hexFolderEntryId { get; set; }

        /// <summary>
        /// Clone copies this value, but ToDisplayString does not print it.
        /// </summary>
        [ProtoMember(12)]
        public string hexPublicFolderEntryId { get; set; }

        /// <summary>
        /// Written as a nested message that holds the parent's own fields, its subfolders and its
        /// own parent in turn.
        /// </summary>
        [ProtoMember(13)]
        public MAPIMessageFolders ParentFolder { get; set; }

        /// <summary>
        /// Null when there are no subfolders; the dump prints &lt;null&gt; in that case and
        /// recurses into each entry otherwise.
        /// </summary>
        [ProtoMember(14)]
        public List<MAPIMessageFolders> SubFolders { get; set; }


        /// <summary>
        /// Fields 15 to 19 are printed as hex values between the "Default folder entry ids" begin
        /// and end lines of the dump.
        /// </summary>
        [ProtoMember(15)]
        public string IPMAppointmentId { get; set; }

        [ProtoMember(16)]
        public string IPMContactId { get; set; }

        [ProtoMember(17)]
        public string IPMJournalId { get; set; }

        [ProtoMember(18)]
        public string IPMNoteId { get; set; }

        [ProtoMember(19)]
        public string IPMSubtreeId { get; set; }

        [ProtoMember(20)]
        public int MAPIAttributes { get; set; }

        [ProtoMember(21)]
        public int SortColumn { get; set; }



        /// <summary>
        /// Returns false with a null output for a null folder or when protobuf-net throws; the
        /// exception is discarded, so callers only see the bool.
        /// </summary>
        public static bool Serialize(MAPIMessageFolders folders, out byte[] serializedFolders)
        {
            bool succeeded = false;

            serializedFolders = null;

            if (folders == null) { return false; }

            // ToArray copies only the bytes that were written, not the stream's larger internal
            // buffer.
            var stream = new MemoryStream();

            try
            {
                ProtoBuf.Serializer.Serialize<MAPIMessageFolders>(stream, folders);
                serializedFolders = stream.ToArray();
                succeeded = true;
            }
            catch (Exception)
            {
                succeeded = false;
            }

            return succeeded;
        }

        /// <summary>
        /// Returns null instead of throwing on failure, so the caller can't tell why serialization
        /// failed.
        /// </summary>
        public byte[] Serialize()
        {
            byte[] serializedFolders = null;

            if (Serialize(this, out serializedFolders))
            {
                return serializedFolders;
            }

            return null;
        }


        /// <summary>
        /// Gives false for null input, for an exception while parsing, or for a null result; after
        /// an exception, folders stays null because the assignment never completes.
        /// </summary>
        public static bool Deserialize(byte[] serializedFolders, out MAPIMessageFolders folders)
        {
            folders = null;

            if (serializedFolders == null) { return false; }

            bool succeeded = false;

            try
            {
                var stream = new MemoryStream(serializedFolders);
                stream.Seek(0, SeekOrigin.Begin);

                folders = Serializer.Deserialize<MAPIMessageFolders>(stream);

                if (folders != null)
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

        /// <summary>
        /// Wraps the bool overload and returns null on any of its failure cases.
        /// </summary>
        public static MAPIMessageFolders Deserialize(byte[] serializedFolders)
        {
            MAPIMessageFolders folders = null;

            if (Deserialize(serializedFolders, out folders)) { return folders; }

            return null;
        }

        public string ToDisplayString()
        {
            return toDisplayString(this, 0);
        }

        /// <summary>
        /// Shallow copy: the copy shares the same ParentFolder object and the same SubFolders list,
        /// so adding to the copy's list also changes the original's.
        /// </summary>
        public MAPIMessageFolders Clone()
        {
            var newFolders = new MAPIMessageFolders()
            {
                ObjectType = this.ObjectType,
                FolderType = this.FolderType,
                ContainerType = this.ContainerType,
                HasSubfolders = this.HasSubfolders,
                ProviderName = this.ProviderName,
                ContainerClass = this.ContainerClass,
                DisplayName = this.DisplayName,
                ProfileName = this.ProfileName,
                hexParentEntryId = this.hexParentEntryId,
                hexStoreEntryId = this.hexStoreEntryId,
                hexFolderEntryId = this.hexFolderEntryId,
                hexPublicFolderEntryId = this.hexPublicFolderEntryId,
                ParentFolder = this.ParentFolder,
                SubFolders = this.SubFolders,
                IPMAppointmentId = this.IPMAppointmentId,
                IPMContactId = this.IPMContactId,
                IPMJournalId = this.IPMJournalId,
                IPMNoteId = this.IPMNoteId,
                IPMSubtreeId = this.IPMSubtreeId,
                MAPIAttributes = this.MAPIAttributes,
                SortColumn = this.SortColumn,
            };

            return newFolders;
        }

        /// <summary>
        /// The method recurses into every subfolder, and into ParentFolder only for the top-level
        /// folder, so a subfolder whose ParentFolder points back to its owner does not loop.
        /// </summary>
        private static string toDisplayString(MAPIMessageFolders folders, int nLevel)
        {
            var sb = new StringBuilder();
            sb.AppendLine();

            // The depth becomes the header suffix, e.g. depth 2 gives "folderobject.base.level1".
            string s = String.Format("folderobject.{0}", getDisplayLevel(nLevel));
            sb.AppendLine(s);

            s = String.Format("Object type: {0}", folders.ObjectType);
            sb.AppendLine(s);

            s = String.Format("Folder type: {0}", folders.FolderType);
            sb.AppendLine(s);

            s = String.Format("Container type: {0}", folders.ContainerType);
            sb.AppendLine(s);

            s = String.Format("HasSubfolders property: {0}", folders.HasSubfolders);
            sb.AppendLine(s);

            // String fields go through the string helper, so null and empty show as <null> and
            // <empty>; int and bool fields are formatted directly.
            s = String.Format("ProviderName: {0}", toDisplayString(folders.ProviderName));
            sb.AppendLine(s);

            s = String.Format("ContainerClass: {0}", toDisplayString(folders.ContainerClass));
            sb.AppendLine(s);

            s = String.Format("DisplayName: {0}", toDisplayString(folders.DisplayName));
            sb.AppendLine(s);

            s = String.Format("ProfileName: {0}", toDisplayString(folders.ProfileName));
            sb.AppendLine(s);

            s = String.Format("ParentEntryId (hex): {0}", toDisplayString(folders.hexParentEntryId));
            sb.AppendLine(s);

            s = String.Format("StoreEntryId (hex): {0}", toDisplayString(folders.hexStoreEntryId));
            sb.AppendLine(s);

            s = String.Format("FolderEntryId (hex): {0}", toDisplayString(folders.hexFolderEntryId));
            sb.AppendLine(s);


            sb.AppendLine("Default folder entry ids:  begin");

            s = String.Format("IPMAppointmentId (hex): {0}", toDisplayString(folders.IPMAppointmentId));
            sb.AppendLine(s);

            s = String.Format("IPMContactId (hex): {0}", toDisplayString(folders.IPMContactId));
            sb.AppendLine(s);

            s = String.Format("IPMJournalId (hex): {0}", toDisplayString(folders.IPMJournalId));
            sb.AppendLine(s);

            s = String.Format("IPMNoteId (hex): {0}", toDisplayString(folders.IPMNoteId));
            sb.AppendLine(s);

            s = String.Format("IPMSubtreeId (hex): {0}", toDisplayString(folders.IPMSubtreeId));
            sb.AppendLine(s);

            sb.AppendLine("Default folder entry ids:  end");

            s = String.Format("MAPIAttributes: {0}", folders.MAPIAttributes);
            sb.AppendLine(s);

            s = String.Format("SortColumn: {0}", folders.SortColumn);
            sb.AppendLine(s);


            // Only the parent of the top-level folder is dumped, one level deeper than it. For
            // example, the parent of a level-0 folder is labelled "base" as well.
            MAPIMessageFolders pf = folders.ParentFolder;
            // If a parent exists below level 0, neither branch runs, so nothing about the parent
            // is printed at all.
            if (pf != null && nLevel == 0)
            {
                // The parent's dump is built first and then placed between the Parents.begin and
                // Parents.end lines.
                string sp = toDisplayString(pf, nLevel + 1);//<-- note recursion !!!

                sb.AppendLine("Parents.begin");

                s = String.Format("ParentFolder: ({0})", sp);
                sb.AppendLine(s);

                sb.AppendLine("Parents.end");
            }
            else if (pf == null)
            {
                // The \n inside the text plus AppendLine leaves a blank line after it.
                s = String.Format("ParentFolders: <null>\n");
                sb.AppendLine(s);
            }


            if (folders.SubFolders == null)
            {
                s = String.Format("Subfolders: <null>\n");
                sb.AppendLine(s);
            }
            else
            {
                //submit each subfolder to recursive display operation

                int index = 0;
                // Each child is rendered one level deeper, so under a level-0 folder the children
                // are headed "base" and the grandchildren "base.level1".
                foreach (var subfolders in folders.SubFolders)
                {
                    string v = toDisplayString(subfolders, nLevel + 1);//<-- note recursion !!!
                    if (v == null) { continue; }

                    sb.AppendLine();


                    // The "Subfolder (n)" label goes before the child's text and again right after
                    // it with no line break of its own; the next AppendLine then ends that line.
                    s = String.Format("Subfolder ({0})", index);
                    sb.AppendLine(s);

                    sb.Append(v);

                    sb.Append(s);

                    sb.AppendLine();

                    //next subfolder
                    index++;
                }
            }

            return sb.ToString();
        }


        /// <summary>
        /// Null gives &lt;null&gt;, an empty string gives &lt;empty&gt;, and any other string
        /// passes through unchanged.
        /// </summary>
        private static string toDisplayString(string s)
        {
            if (s == null) { return "<null>"; }
            if (string.IsNullOrEmpty(s)) { return "<empty>"; }

            return s;
        }

        /// <summary>
        /// Depths below 1 and depth 1 both give "base"; from 2 on, each further level adds
        /// ".levelN" for N from 1 to depth minus 1, e.g. depth 3 gives "base.level1.level2".
        /// </summary>
        private static string getDisplayLevel(int nLevel)
        {
            if (nLevel < 1) { return "base"; }

            var sb = new StringBuilder();

            sb.Append("base");

            for (int n = 1; n < nLevel; n++)
            {
                string srep = string.Format(".level{0}", n);
                sb.Append(srep);
            }

            return sb.ToString();
        }
    }
}
