using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using JalveVex.Windows.Forms.Data;

namespace JalveVex.Windows.Forms.Grids.EditSupport
{
    /// <summary>
    /// The in-place editor of a cell: a TextBox over the cell, and the services that the column asks
    /// for while it is open. Enter stores the text through the column's SetValue, Escape cancels,
    /// Up and Down step the value, F4 and Alt+Down open the column's drop-down.
    /// </summary>
    internal class InplaceEditor : IServiceProvider, IEditSelectionService, IDropDownService, IWindowsFormsEditorService
    {
        private readonly FlyGrid grid;
        private readonly Column column;
        private readonly NodeBase node;
        private readonly TextBox textBox = new TextBox();
        private string storedText;
        private Control dropDown;
        private bool disposeDropDown;

        public InplaceEditor(FlyGrid grid, Column column, NodeBase node)
        {
            this.grid = grid;
            this.column = column;
            this.node = node;
            storedText = column.GetEditValue(node);
            Rectangle r = grid.ActivePort.GetCellRect(node, column);
            r.Offset(grid.ActivePort.Location);
            textBox.Bounds = r;
            textBox.Text = storedText;
            textBox.PreviewKeyDown += delegate(object sender, PreviewKeyDownEventArgs e)
            {
                e.IsInputKey |= e.KeyData == (Keys.Alt | Keys.Down);
            };
            textBox.KeyDown += TextBox_KeyDown;
            grid.editor = this;
            grid.Controls.Add(textBox);
            textBox.Focus();
        }

        public TextBox TextBox
        {
            get { return textBox; }
        }

        /// <summary>
        /// Ends editing; commit stores the text through the column's SetValue where it differs from
        /// the last text that stands for the stored value.
        /// </summary>
        /// <returns>False where SetValue refuses the text: the value stays and the editor stays open.</returns>
        public bool Close(bool commit)
        {
            if (commit && textBox.Text != storedText)
            {
                try
                {
                    column.SetValue(node, textBox.Text);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            CloseDropDown();
            grid.editor = null;
            grid.Controls.Remove(textBox);
            textBox.Dispose();
            grid.Focus();
            grid.Invalidate();
            return true;
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Enter:
                    Close(true);
                    break;
                case Keys.Escape:
                    Close(false);
                    break;
                case Keys.Up:
                    column.IncrementValue(textBox, node, this);
                    break;
                case Keys.Down:
                    if (e.Alt)
                    {
                        DropDown();
                    }
                    else
                    {
                        column.DecrementValue(textBox, node, this);
                    }
                    break;
                case Keys.F4:
                    DropDown();
                    break;
                default:
                    return;
            }
            e.SuppressKeyPress = true;
        }

        /// <summary>
        /// Opens the column's drop-down; the focus comes back to the editor where no drop-down stays open.
        /// </summary>
        private void DropDown()
        {
            column.DropDown(this, node);
            if (dropDown == null && !textBox.IsDisposed)
            {
                textBox.Focus();
            }
        }

        public object GetService(Type serviceType)
        {
            return serviceType.IsInstanceOfType(this) ? this : null;
        }

        public Selection GetSelection()
        {
            return new Selection(textBox.Text, textBox.SelectionStart, textBox.SelectionLength);
        }

        public void Select(string text, int start, int length)
        {
            textBox.Text = storedText = text;
            textBox.Select(start, length);
        }

        /// <summary>
        /// Shows the control in a frame under the cell, on the grid's form, until CloseDropDown
        /// or until the focus leaves it.
        /// </summary>
        public void DropDownControl(Control control, Column column, bool keepEditorFocus)
        {
            CloseDropDown();
            Control top = grid.TopLevelControl ?? grid;
            Panel frame = new Panel();
            frame.BorderStyle = BorderStyle.FixedSingle;
            frame.ClientSize = control.Size;
            frame.Location = top.PointToClient(grid.PointToScreen(new Point(textBox.Left, textBox.Bottom)));
            frame.Controls.Add(control);
            frame.Leave += DropDown_Leave;
            top.Controls.Add(frame);
            frame.BringToFront();
            dropDown = frame;
            disposeDropDown = true;
            if (!keepEditorFocus)
            {
                control.Focus();
            }
        }

        public void UpdateDropDownEditor()
        {
            if (!textBox.IsDisposed)
            {
                textBox.Text = storedText = column.GetEditValue(node);
            }
        }

        /// <summary>
        /// Closes the drop-down; the control of a UI editor is handed back to it, any other is disposed.
        /// </summary>
        public void CloseDropDown()
        {
            Control frame = dropDown;
            if (frame == null)
            {
                return;
            }
            dropDown = null;
            frame.Leave -= DropDown_Leave;
            frame.Parent.Controls.Remove(frame);
            if (!disposeDropDown)
            {
                frame.Controls.Clear();
            }
            grid.BeginInvoke(new MethodInvoker(frame.Dispose));
            if (!textBox.IsDisposed)
            {
                textBox.Focus();
            }
        }

        private void DropDown_Leave(object sender, EventArgs e)
        {
            CloseDropDown();
        }

        /// <summary>
        /// Shows the control of a UI editor under the cell and returns when it closes.
        /// </summary>
        void IWindowsFormsEditorService.DropDownControl(Control control)
        {
            DropDownControl(control, column, false);
            disposeDropDown = false;
            Control frame = dropDown;
            while (dropDown == frame && !frame.IsDisposed)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public DialogResult ShowDialog(Form dialog)
        {
            return dialog.ShowDialog(grid);
        }
    }
}
