using System;
using System.Drawing;
using System.Windows.Forms;
using JalveVex.Windows.Drawing;
using JalveVex.Windows.Forms.Data;
using JalveVex.Windows.Forms.DataRoot;
using JalveVex.Windows.Forms.Grids;
using JalveVex.Windows.Forms.Grids.EditSupport;

namespace JalveVex.Windows.Forms
{
    [Flags]
    public enum FlyGridOptions
    {
        None = 0,
        /// <summary>The current row is drawn selected as a whole.</summary>
        RowSelect = 1,
        /// <summary>The current row is drawn selected as a whole, its current cell as the column draws it.</summary>
        FullRowSelect = 2,
        /// <summary>No cell of the grid can be changed.</summary>
        ReadOnly = 4
    }

    public enum GridStyle
    {
        Default,
        /// <summary>Check boxes in the visual styles of the application, where it has them.</summary>
        XpGrid,
        /// <summary>Flat check boxes.</summary>
        HighlightGrid
    }

    /// <summary>
    /// A grid: a header with the column names, one row for each node, and a footer
    /// where a column has a summary. Arrow keys move the current cell; Enter edits it.
    /// </summary>
    public class FlyGrid : Control
    {
        internal const int ColumnWidth = 120;

        private readonly ColumnCollection columns;
        private readonly NodeCollection nodes;
        private readonly FlyGridViewPort port;
        private NodeBase currentNode;
        private Column pressedColumn;
        private FlyGridOptions options;
        private GridStyle style;
        private Stylist stylist;
        internal InplaceEditor editor;

        public FlyGrid()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            columns = new ColumnCollection(this);
            nodes = new NodeCollection(this);
            port = new FlyGridViewPort(this);
        }

        public ColumnCollection Columns
        {
            get { return columns; }
        }

        public NodeCollection Nodes
        {
            get { return nodes; }
        }

        public FlyGridOptions Options
        {
            get { return options; }
            set { options = value; Invalidate(); }
        }

        public GridStyle Style
        {
            get { return style; }
            set { style = value; Invalidate(); }
        }

        /// <summary>
        /// Draws the parts that it supports instead of the grid; null unless the caller sets one.
        /// </summary>
        public Stylist Stylist
        {
            get { return stylist; }
            set { stylist = value; Invalidate(); }
        }

        /// <summary>
        /// True where the application draws with visual styles.
        /// </summary>
        public static bool AppThemed
        {
            get { return Application.RenderWithVisualStyles; }
        }

        public FlyGridViewPort ActivePort
        {
            get { return port; }
        }

        public FlyGridViewPort ActiveRootPort
        {
            get { return port; }
        }

        internal int RowHeight
        {
            get { return Font.Height + 6; }
        }

        /// <summary>
        /// The node of the current cell: the first node until another is chosen.
        /// </summary>
        internal NodeBase CurrentNode
        {
            get
            {
                if (currentNode != null)
                {
                    return currentNode;
                }
                return nodes.Count > 0 ? nodes[0] : null;
            }
        }

        internal void MoveCurrentCell(int columnStep, int rowStep)
        {
            int row = nodes.IndexOf(CurrentNode) + rowStep;
            int column = columns.IndexOf(columns.CurrentColumn) + columnStep;
            if (row >= 0 && row < nodes.Count)
            {
                currentNode = nodes[row];
            }
            if (column >= 0 && column < columns.Count)
            {
                columns.CurrentColumn = columns[column];
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int rowHeight = RowHeight;
            NodeBase current = CurrentNode;
            bool rowSelected = (options & (FlyGridOptions.RowSelect | FlyGridOptions.FullRowSelect)) != 0;
            for (int c = 0; c < columns.Count; c++)
            {
                Column column = columns[c];
                Rectangle r = new Rectangle(c * ColumnWidth, 0, ColumnWidth, rowHeight);
                ControlPaint.DrawButton(e.Graphics, r, ButtonState.Normal);
                e.Graphics.DrawString(column.Name, Font, SystemBrushes.ControlText, r, column.StringFormat);
                for (int n = 0; n < nodes.Count; n++)
                {
                    r.Offset(0, rowHeight);
                    CellDrawInfo dci = new CellDrawInfo();
                    dci.node = nodes[n];
                    dci.col = column;
                    dci.g = e.Graphics;
                    dci.cellRect = r;
                    dci.cellSelected = nodes[n] == current && (rowSelected || column == columns.CurrentColumn);
                    dci.grid = port;
                    using (Brush brush = new SolidBrush(dci.cellSelected ? SystemColors.Highlight : column.GetCellBackColor()))
                    {
                        e.Graphics.FillRectangle(brush, r);
                    }
                    column.PaintCellValue(dci);
                    e.Graphics.DrawRectangle(SystemPens.ControlLight, r.X, r.Y, r.Width - 1, r.Height - 1);
                }
                if (column.SummaryKind != SummaryKind.None)
                {
                    r.Offset(0, rowHeight);
                    ControlPaint.DrawBorder3D(e.Graphics, r, Border3DStyle.SunkenOuter);
                    e.Graphics.DrawString(column.GetSummaryText(nodes), Font, SystemBrushes.ControlText, r, column.StringFormat);
                }
            }
        }

        /// <summary>
        /// The port, node and column under a point of the grid.
        /// </summary>
        internal HitTestInfo HitTest(Point pt)
        {
            HitTestInfo hi = new HitTestInfo();
            int row = (pt.Y - port.Location.Y) / RowHeight;
            int column = pt.X / ColumnWidth;
            if (pt.Y >= port.Location.Y && row < nodes.Count && pt.X >= 0 && column < columns.Count)
            {
                hi.port = port;
                hi.node = nodes[row];
                hi.column = columns[column];
            }
            return hi;
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                case Keys.Enter:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Arrows move the current cell; other keys go to the current column.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            switch (e.KeyCode)
            {
                case Keys.Up:
                    MoveCurrentCell(0, -1);
                    break;
                case Keys.Down:
                    MoveCurrentCell(0, 1);
                    break;
                case Keys.Left:
                    MoveCurrentCell(-1, 0);
                    break;
                case Keys.Right:
                    MoveCurrentCell(1, 0);
                    break;
                default:
                    Column column = columns.CurrentColumn;
                    NodeBase node = CurrentNode;
                    if (column == null || node == null || !column.HandleKeyDown(this, node, e))
                    {
                        return;
                    }
                    column.OnKeyDown(this, node, e);
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Ends editing, makes the cell under the mouse current and hands the press to its column.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (editor != null && !editor.Close(true))
            {
                return;
            }
            Focus();
            HitTestInfo hi = HitTest(e.Location);
            pressedColumn = hi.column;
            if (hi.column != null)
            {
                currentNode = hi.node;
                columns.CurrentColumn = hi.column;
                hi.column.OnMouseDown(hi, hi.node, e.Button, e.Location);
            }
        }

        /// <summary>
        /// Hands the release to the column that got the press, with the node where it is released in that column.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (pressedColumn != null)
            {
                HitTestInfo hi = HitTest(e.Location);
                pressedColumn.OnMouseUp(hi, hi.column == pressedColumn ? hi.node : null, e.Button, e.Location);
                pressedColumn = null;
                Invalidate();
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            HitTestInfo hi = HitTest(e.Location);
            if (hi.column != null && e.Button == MouseButtons.Left)
            {
                hi.column.OnCellClick(this, hi.node, e.Location);
            }
        }
    }
}
