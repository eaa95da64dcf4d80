/*
 * Puts a real grid on a shown form and feeds it input by invoking its protected handlers through
 * reflection. This bypasses focus and the message loop. Keys go to the open text editor when there
 * is one, otherwise to the grid. Mouse input always goes to the grid, at points built from cell
 * rectangles in grid coordinates. Paint renders the grid into a fresh bitmap that the caller owns
 * and must dispose.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using JalveVex.Windows.Forms;
using JalveVex.Windows.Forms.Data;
using JalveVex.Windows.Forms.Grids;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FlyGridTests
{
    /// <summary>
    /// A FlyGrid on a shown form, driven through its own key and mouse handlers and its editor.
    /// </summary>
    internal sealed class GridUi : IDisposable
    {
        public readonly Form Form = new Form();
        public readonly FlyGrid Grid = new FlyGrid();

        public GridUi(params Column[] columns)
        {
            // The invariant culture fixes number and date text, such as comma thousands and
            // month-first dates. It stays set on the thread after the form is disposed.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Form.ClientSize = new Size(900, 400);
            Grid.Dock = DockStyle.Fill;
            Form.Controls.Add(Grid);
            foreach (Column column in columns)
            {
                Grid.Columns.Add(column);
            }
            // Showing the form creates the handles and lays out the grid, which the cell
            // rectangles depend on.
            Form.Show();
        }

        /// <summary>Adds a node from field name and value pairs.</summary>
        public NodeBase Add(params object[] fields)
        {
            NodeBase node = new NodeBase();
            // Fields come in name and value pairs, so an odd count fails when it reads the missing
            // last value.
            for (int i = 0; i < fields.Length; i += 2)
            {
                node[(string)fields[i]] = fields[i + 1];
            }
            Grid.Nodes.Add(node);
            return node;
        }

        public TextBox Editor
        {
            // Null whenever no editor is open, which the tests assert after Enter or Escape closes
            // one.
            get { return Grid.editor == null ? null : Grid.editor.TextBox; }
        }

        /// <summary>A key to the editor where it is open, else to the grid.</summary>
        public void Key(Keys keys)
        {
            Key(Editor ?? (Control)Grid, keys);
        }

        public static void Key(Control control, Keys keys)
        {
            Call(control, "OnKeyDown", new KeyEventArgs(keys));
        }

        public Rectangle Cell(NodeBase node, Column column)
        {
            // The active port returns rectangles in its own coordinates, and the offset moves them
            // into the grid's client area, where the mouse handlers read points.
            Rectangle r = Grid.ActivePort.GetCellRect(node, column);
            r.Offset(Grid.ActivePort.Location);
            return r;
        }

        public Point Center(NodeBase node, Column column)
        {
            Rectangle r = Cell(node, column);
            // The halves truncate, e.g. a cell 101 wide gives a centre 50 right of its left edge.
            return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
        }

        /// <summary>Presses and releases the left button at a point of the grid.</summary>
        public void Click(Point pt)
        {
            Press(pt);
            Release(pt);
            // Raises OnMouseClick after down and up, the order a real click produces.
            Call(Grid, "OnMouseClick", Mouse(pt));
        }

        public void Press(Point pt)
        {
            Call(Grid, "OnMouseDown", Mouse(pt));
        }

        public void Release(Point pt)
        {
            Call(Grid, "OnMouseUp", Mouse(pt));
        }

        /// <summary>Makes the cell current by a click in its corner, then edits it: text, then a key.</summary>
        public void Edit(NodeBase node, Column column, string text, Keys end)
        {
            Click(Cell(node, column).Location + new Size(2, 2));
            Key(Keys.Enter);
            // This assumes Enter opened an editor; on a read-only cell Editor is null and this
            // line throws.
            Editor.Text = text;
            Key(end);
        }

        public Bitmap Paint()
        {
            Bitmap bitmap = new Bitmap(Grid.Width, Grid.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // The clip covers the whole client area, so every visible row and column is
                // painted.
                Call(Grid, "OnPaint", new PaintEventArgs(g, Grid.ClientRectangle));
            }
            return bitmap;
        }

        public void Dispose()
        {
            // Disposing the form also disposes the grid, its child control.
            Form.Dispose();
        }

        private static MouseEventArgs Mouse(Point pt)
        {
            return new MouseEventArgs(MouseButtons.Left, 1, pt.X, pt.Y, 0);
        }

        /// <summary>Calls a control's own handler of an event, as the input of a user does.</summary>
        public static void Call(Control control, string handler, EventArgs e)
        {
            // Invoke dispatches virtually, so an override on the control runs, just as it would
            // for real input.
            control.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }
    }
}
