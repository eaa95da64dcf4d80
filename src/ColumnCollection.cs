using System.Collections.ObjectModel;

namespace JalveVex.Windows.Forms.Grids
{
    /// <summary>
    /// The columns of a FlyGrid, left to right; a column added here belongs to the grid.
    /// </summary>
    public class ColumnCollection : Collection<Column>
    {
        private readonly FlyGrid grid;
        private Column currentColumn;

        internal ColumnCollection(FlyGrid grid)
        {
            this.grid = grid;
        }

        /// <summary>
        /// The column of the current cell.
        /// </summary>
        public Column CurrentColumn
        {
            get
            {
                return currentColumn;
            }
            internal set
            {
                currentColumn = value;
                grid.Invalidate();
            }
        }

        protected override void InsertItem(int index, Column item)
        {
            base.InsertItem(index, item);
            item.Grid = grid;
            if (currentColumn == null)
            {
                CurrentColumn = item;
            }
            grid.Invalidate();
        }
    }
}
