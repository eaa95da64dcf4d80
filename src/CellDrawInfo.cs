using System.Drawing;
using System.Windows.Forms;
using JalveVex.Windows.Forms.Data;

namespace JalveVex.Windows.Forms.Grids
{
    /// <summary>
    /// What a column needs to paint one of its cells.
    /// </summary>
    public class CellDrawInfo
    {
        public NodeBase node;
        public Column col;
        public Graphics g;
        /// <summary>The cell in grid coordinates.</summary>
        public Rectangle cellRect;
        public bool cellSelected;
        /// <summary>The port that paints the cell.</summary>
        public FlyGridViewPort grid;

        public bool RightToLeft
        {
            get { return grid.FlyGrid.RightToLeft == System.Windows.Forms.RightToLeft.Yes; }
        }

        public Font Font
        {
            get { return grid.FlyGrid.Font; }
        }

        /// <summary>
        /// True where the cell is painted for printing; FlyGrid paints on the screen only.
        /// </summary>
        public bool Preview
        {
            get { return false; }
        }
    }

    /// <summary>
    /// What lies under a point of the grid.
    /// </summary>
    public class HitTestInfo
    {
        /// <summary>The port under the point; null over the headers and the footer.</summary>
        public FlyGridViewPort port;
        internal NodeBase node;
        internal Column column;
    }
}
