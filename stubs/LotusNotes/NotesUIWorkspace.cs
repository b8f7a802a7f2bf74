// Stand-in for the Lotus Notes client's UI workspace (ProgID Notes.NotesUIWorkspace; host automation object,
// not served). CurrentDocument is the form that was last opened in the client: the one set here, else a new
// empty document, as if the form opened by URL had just come up. FieldSetText writes into its document.
using System.Runtime.InteropServices;

namespace Notes
{
    [ComVisible(true)]
    [ProgId("Notes.NotesUIWorkspace")]
    public class NotesUIWorkspace
    {
        public static NotesUIDocument Current { get; set; }

        public NotesUIDocument CurrentDocument => Current ?? (Current = new NotesUIDocument(new NotesDocument()));
    }

    public class NotesUIDocument
    {
        public NotesUIDocument(NotesDocument a_document)
        {
            Document = a_document;
        }

        public NotesDocument Document { get; }

        public void FieldSetText(string a_field, string a_text) => Document.replaceitemvalue(a_field, a_text);
    }
}
