using System;
using System.Windows.Forms;
using JalveVex.Windows.Forms.Data;

namespace JalveVex.Windows.Forms.Grids
{
    /// <summary>
    /// A column that shows a drop-down control of its own for editing.
    /// </summary>
    public interface ISupportsCustomDropDown
    {
        void EditInDropDown(IServiceProvider provider, NodeBase node);
    }

    /// <summary>
    /// Shows a control under the edited cell.
    /// </summary>
    public interface IDropDownService
    {
        /// <param name="control">The control to show.</param>
        /// <param name="column">The column being edited.</param>
        /// <param name="keepEditorFocus">True to leave the focus in the editor's text box.</param>
        void DropDownControl(Control control, Column column, bool keepEditorFocus);
        /// <summary>Puts the column's edit value of the node into the editor.</summary>
        void UpdateDropDownEditor();
        void CloseDropDown();
    }

    /// <summary>
    /// The text and caret of the in-place editor.
    /// </summary>
    public interface IEditSelectionService
    {
        Selection GetSelection();
        /// <summary>Puts text into the editor and selects length characters from start.</summary>
        void Select(string text, int start, int length);
    }

    /// <summary>
    /// The editor's text with its selection.
    /// </summary>
    public struct Selection
    {
        public static readonly Selection Empty = new Selection(string.Empty, 0, 0);

        private readonly string text;
        private readonly int start;
        private readonly int length;

        public Selection(string text, int start, int length)
        {
            this.text = text;
            this.start = start;
            this.length = length;
        }

        public string Text
        {
            get { return text; }
        }

        public int Start
        {
            get { return start; }
        }

        public int Length
        {
            get { return length; }
        }
    }
}
