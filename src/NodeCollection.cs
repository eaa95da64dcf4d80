using System.Collections.ObjectModel;
using JalveVex.Windows.Forms.Data;

namespace JalveVex.Windows.Forms.DataRoot
{
    /// <summary>
    /// The nodes of a FlyGrid, one row each; a change repaints the grid.
    /// </summary>
    public class NodeCollection : Collection<NodeBase>
    {
        private readonly FlyGrid grid;

        internal NodeCollection(FlyGrid grid)
        {
            this.grid = grid;
        }

        protected override void InsertItem(int index, NodeBase item)
        {
            base.InsertItem(index, item);
            grid.Invalidate();
        }

        protected override void SetItem(int index, NodeBase item)
        {
            base.SetItem(index, item);
            grid.Invalidate();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            grid.Invalidate();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            grid.Invalidate();
        }
    }
}
