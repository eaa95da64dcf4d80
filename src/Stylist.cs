using System;
using System.Drawing;
using JalveVex.Windows.Forms;

namespace JalveVex.Windows.Drawing
{
    /// <summary>
    /// Draws parts of a FlyGrid in a look of its own. The grid's caller hands one in through FlyGrid.Stylist;
    /// the grid draws the parts that it doesn't support.
    /// </summary>
    public abstract class Stylist
    {
        /// <summary>
        /// Tells whether this stylist draws the part that drawInfo describes.
        /// </summary>
        public abstract bool SupportsDrawing(StylistDrawInfo drawInfo);

        /// <summary>
        /// Draws the part that drawInfo describes.
        /// </summary>
        public abstract void Draw(StylistDrawInfo drawInfo);
    }

    /// <summary>
    /// A part of a FlyGrid for a Stylist to draw.
    /// </summary>
    public class StylistDrawInfo
    {
        public StylistDrawInfo(FlyGrid grid, Graphics graphics, Rectangle bounds, bool rightToLeft, Parts part, int state)
        {
            Grid = grid;
            Graphics = graphics;
            Bounds = bounds;
            RightToLeft = rightToLeft;
            Part = part;
            State = state;
        }

        public FlyGrid Grid { get; }
        public Graphics Graphics { get; }
        public Rectangle Bounds { get; }
        public bool RightToLeft { get; }
        public Parts Part { get; }
        /// <summary>The part's state; a CheckBoxState for Parts.CheckBox.</summary>
        public int State { get; }
    }

    public enum Parts
    {
        CheckBox
    }

    [Flags]
    public enum CheckBoxState
    {
        Checked = 1,
        Pushed = 2,
        Intermediate = 4
    }
}
