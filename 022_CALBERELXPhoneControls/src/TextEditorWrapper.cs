using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// Gives a TextBlock the framework's own (internal) text editor, so its text can be selected and copied
    /// like in a read-only TextBox. WPF offers no public API for this: the members are reached by reflection.
    /// </summary>
    internal sealed class TextEditorWrapper
    {
        private const BindingFlags Internal = BindingFlags.Instance | BindingFlags.NonPublic;
        private static readonly Type s_editorType = typeof(FrameworkElement).Assembly.GetType("System.Windows.Documents.TextEditor");

        private readonly object m_editor;

        private TextEditorWrapper(object a_editor)
        {
            m_editor = a_editor;
        }

        /// <summary>
        /// Registers the editor's commands (copy, select all, selection keys) for the control type.
        /// </summary>
        public static void RegisterCommandHandlers(Type a_controlType, bool a_acceptsRichContent, bool a_readOnly, bool a_registerEventListeners)
        {
            s_editorType.GetMethod("RegisterCommandHandlers", BindingFlags.Static | BindingFlags.NonPublic, null,
                new[] { typeof(Type), typeof(bool), typeof(bool), typeof(bool) }, null)
                .Invoke(null, new object[] { a_controlType, a_acceptsRichContent, a_readOnly, a_registerEventListeners });
        }

        /// <summary>
        /// Attaches a read-only editor to the text block's text container and view.
        /// </summary>
        public static TextEditorWrapper CreateFor(TextBlock a_textBlock)
        {
            object textContainer = typeof(TextBlock).GetProperty("TextContainer", Internal).GetValue(a_textBlock);
            object editor = Activator.CreateInstance(s_editorType, Internal, null, new[] { textContainer, a_textBlock, false }, null);
            s_editorType.GetProperty("IsReadOnly", Internal).SetValue(editor, true);
            s_editorType.GetProperty("TextView", Internal).SetValue(editor, textContainer.GetType().GetProperty("TextView", Internal).GetValue(textContainer));
            return new TextEditorWrapper(editor);
        }

        public TextSelection GetSelection()
        {
            return s_editorType.GetProperty("Selection", Internal).GetValue(m_editor) as TextSelection;
        }
    }
}
