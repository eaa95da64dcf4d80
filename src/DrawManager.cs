/*
 * Paints the cell parts that are not plain text, and maps alignments. ColumnState flags tell
 * DrawButton whether to draw a button sunken, greyed or both. Check boxes are drawn either in the
 * classic style through ControlPaint or with visual styles through CheckBoxRenderer. Horizontal
 * and Vertical turn a ContentAlignment into the StringAlignment pair that Column.StringFormat and
 * DrawButton's image placement use.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using JalveVex.Windows.Forms.Grids;
using ThemedCheckBoxState = System.Windows.Forms.VisualStyles.CheckBoxState;

namespace JalveVex.Windows.Forms
{
    /// <summary>
    /// The state of a column's button in a cell.
    /// </summary>
    [Flags]
    public enum ColumnState
    {
        /// <summary>
        /// Flags may combine: PushedDown | Disabled draws a sunken, greyed button.
        /// </summary>
        Normal = 0,
        PushedDown = 1,
        Disabled = 2
    }

    public enum ButtonStyle
    {
        Default
    }

    /// <summary>
    /// Draws the check boxes and buttons of the cells.
    /// </summary>
    internal static class DrawManager
    {
        /// <summary>
        /// Bit masks over ContentAlignment, whose nine values are one bit each: 0x111 picks
        /// TopLeft, MiddleLeft and BottomLeft, 0x222 the three centres, 0x7 the top row and 0x70
        /// the middle row. Whatever neither mask of a pair matches counts as right or bottom.
        /// </summary>
        private const int LeftColumn = 0x111, CenterColumn = 0x222, TopRow = 0x7, MiddleRow = 0x70;

        public static int CheckBoxWidth()
        {
            return 13;
        }

        /// <param name="threeD">False for a flat box.</param>
        public static void DrawCheckBox(Graphics g, Rectangle rect, bool isChecked, bool pushed, bool intermediate, bool threeD)
        {
            // ButtonState.Normal is zero, so an unset condition adds no bit, and only Checked,
            // Pushed and Flat can end up set.
            ButtonState state = (isChecked ? ButtonState.Checked : ButtonState.Normal)
                | (pushed ? ButtonState.Pushed : ButtonState.Normal)
                | (threeD ? ButtonState.Normal : ButtonState.Flat);
            // An intermediate box is drawn mixed whatever isChecked says.
            if (intermediate)
            {
                ControlPaint.DrawMixedCheckBox(g, rect, state);
            }
            else
            {
                ControlPaint.DrawCheckBox(g, rect, state);
            }
        }

        /// <summary>
        /// Draws a check box with the visual styles of the application.
        /// </summary>
        public static void DrawCheckBoxThemed(Graphics g, IntPtr hwnd, Rectangle rect, bool isChecked, bool pushed, bool intermediate)
        {
            ThemedCheckBoxState state;
            // Same precedence as DrawCheckBox: mixed beats checked, and pushed picks the pressed
            // variant of each.
            if (intermediate)
            {
                state = pushed ? ThemedCheckBoxState.MixedPressed : ThemedCheckBoxState.MixedNormal;
            }
            else if (isChecked)
            {
                state = pushed ? ThemedCheckBoxState.CheckedPressed : ThemedCheckBoxState.CheckedNormal;
            }
            else
            {
                state = pushed ? ThemedCheckBoxState.UncheckedPressed : ThemedCheckBoxState.UncheckedNormal;
            }
            CheckBoxRenderer.DrawCheckBox(g, rect.Location, state);
        }

        /// <summary>
        /// Draws a raised button, sunken where pushed, greyed where disabled, with its image and caption.
        /// </summary>
        public static void DrawButton(Graphics g, FlyGrid grid, string caption, Image image,
            ContentAlignment textAlign, ContentAlignment imageAlign, Font font, Color backColor, Color foreColor,
            ButtonStyle style, ColumnState state, StringFormat format, Rectangle rect, bool preview, CellDrawInfo dci)
        {
            bool pushed = (state & ColumnState.PushedDown) != 0;
            bool disabled = (state & ColumnState.Disabled) != 0;
            using (Brush brush = new SolidBrush(backColor))
            {
                g.FillRectangle(brush, rect);
            }
            ControlPaint.DrawBorder3D(g, rect, pushed ? Border3DStyle.Sunken : Border3DStyle.Raised);
            if (pushed)
            {
                // Shifting the image and caption one pixel right and down makes the content look
                // pressed in. rect is a copy, so the caller's rectangle stays as it was.
                rect.Offset(1, 1);
            }
            if (image != null)
            {
                Rectangle r = rect;
                // StringAlignment Near, Center and Far are 0, 1 and 2, so the offset is none, half
                // or all of the free space. For example, a 16-pixel image in a 40-pixel cell moves
                // 0, 12 or 24 pixels.
                r.Offset(((rect.Width - image.Width) * (int)Horizontal(imageAlign)) / 2,
                    ((rect.Height - image.Height) * (int)Vertical(imageAlign)) / 2);
                if (disabled)
                {
                    ControlPaint.DrawImageDisabled(g, image, r.X, r.Y, backColor);
                }
                else
                {
                    g.DrawImage(image, r.X, r.Y, image.Width, image.Height);
                }
            }
            using (Brush brush = new SolidBrush(disabled ? SystemColors.GrayText : foreColor))
            {
                g.DrawString(caption, font, brush, rect, format);
            }
        }

        public static StringAlignment Horizontal(ContentAlignment align)
        {
            // MiddleRight (0x40) matches neither 0x111 nor 0x222 and gives Far. BottomCenter
            // (0x200) matches 0x222 and gives Center.
            return ((int)align & LeftColumn) != 0 ? StringAlignment.Near :
                ((int)align & CenterColumn) != 0 ? StringAlignment.Center : StringAlignment.Far;
        }

        public static StringAlignment Vertical(ContentAlignment align)
        {
            return ((int)align & TopRow) != 0 ? StringAlignment.Near :
                ((int)align & MiddleRow) != 0 ? StringAlignment.Center : StringAlignment.Far;
        }
    }
}
