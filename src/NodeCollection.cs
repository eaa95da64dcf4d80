using System.Collections.ObjectModel;
using JalveVex.Windows.Forms.Data;

namespace JalveVex.Windows.Forms.DataRoot
{
    /// <summary>
    /// The nodes of a FlyGrid, one row each; an added node repaints the grid.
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
    }
}
