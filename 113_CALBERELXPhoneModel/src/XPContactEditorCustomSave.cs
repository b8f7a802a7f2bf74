using CALBEREL.Atlas.TPL;

using System.Threading.Tasks;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Has custom saving method which just returns nothing
    /// for testing purposes.
    /// </summary>
    public class XPContactEditorCustomSave : XPContactEditor
    {
        /// <summary>
        /// The constructor for the custom XPContactEditor.
        /// COntains nothing but calls the base constructor.
        /// </summary>
        /// <param name="a_contact">The contact which details should be
        /// shown in the contact editor.</param>
        /// <param name="a_isReadOnlyFields">The name of the properties that 
        /// should be readonly.</param>
        public XPContactEditorCustomSave(XPContact a_contact, string[] a_isReadOnlyFields) : base(a_contact, a_isReadOnlyFields)
        {
        }

        /// <summary>
        /// Is called when cancel has been clicked.
        /// If cancel was called, we don't wanna do anything.
        /// </summary>
        protected internal override void ContactCancelEdit()
        {
            
        }

        /// <summary>
        /// Contains a save method that does nothing, used for testing purposes.
        /// </summary>
        protected override async Task ContactSave()
        {
            // Stores nothing. It awaits an already completed task continued through
            // ContinueWithThreadPool, so the method still completes as a Task.
            await Task.FromResult(true).ContinueWithThreadPool();
        }
    }
}
