using System;
using JalveVex.Windows.Forms.Data;

namespace JalveVex.Windows.Forms.Grids
{
    /// <summary>
    /// What a change of a column asks the grid to do.
    /// </summary>
    [Flags]
    public enum InvalidationMode
    {
        Paint = 1,
        Invalidate = 2,
        Recalculate = 4
    }

    /// <summary>
    /// The summary that the footer shows under a column.
    /// </summary>
    public enum SummaryKind
    {
        None,
        Sum,
        Count
    }

    /// <summary>
    /// How the in-place editor of a column opens.
    /// </summary>
    public enum EditorStyle
    {
        /// <summary>A text box; F4 or Alt+Down opens the drop-down.</summary>
        Default,
        /// <summary>The drop-down opens by itself when editing begins.</summary>
        AutoComboBox
    }

    public delegate void ButtonColumnClickHandler(object sender, NodeBase node);

    public delegate bool ButtonColumnHandler(object sender, NodeBase node);
}
