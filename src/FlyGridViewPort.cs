using System.Drawing;
using JalveVex.Windows.Forms.Data;
using JalveVex.Windows.Forms.Grids;

namespace JalveVex.Windows.Forms
{
    /// <summary>
    /// The part of a FlyGrid that shows the rows: under the column headers.
    /// </summary>
    public class FlyGridViewPort
    {
        private readonly FlyGrid flyGrid;

        internal FlyGridViewPort(FlyGrid flyGrid)
        {
            this.flyGrid = flyGrid;
        }

        public FlyGrid FlyGrid
        {
            get { return flyGrid; }
        }

        /// <summary>
        /// The top left corner of the port in grid coordinates.
        /// </summary>
        public Point Location
        {
            get { return new Point(0, flyGrid.RowHeight); }
        }

        public bool Focused
        {
            get { return flyGrid.Focused; }
        }

        public ColumnCollection Columns
        {
            get { return flyGrid.Columns; }
        }

        public void InvalidateCell(NodeBase node, Column column)
        {
            Rectangle r = GetCellRect(node, column);
            r.Offset(Location);
            flyGrid.Invalidate(r);
        }

        /// <summary>
        /// The cell of the node and the column in port coordinates.
        /// </summary>
        internal Rectangle GetCellRect(NodeBase node, Column column)
        {
            int rowHeight = flyGrid.RowHeight;
            return new Rectangle(Columns.IndexOf(column) * FlyGrid.ColumnWidth, flyGrid.Nodes.IndexOf(node) * rowHeight,
                FlyGrid.ColumnWidth, rowHeight);
        }
    }
}
