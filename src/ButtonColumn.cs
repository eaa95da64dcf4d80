/*
 * Draws a push button in every cell of the column and turns mouse and Enter-key input on that
 * button into events. The caption comes either from the fixed ButtonCaption or from the cell's own
 * text. The image comes from ButtonImage first and otherwise from the ImageList at
 * ButtonImageIndex. Handlers of ButtonEnabled and ButtonVisible decide per node whether the button
 * is live and shown. The pressed button is tracked in two static fields shared by every
 * ButtonColumn: OnMouseDown sets them, GetButtonState reads them to draw the pushed look, and
 * OnMouseUp fires ButtonClick only when the release lands on the same node before clearing them.
 */
using JalveVex.Windows.Forms.Data;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using JalveVex.Windows.Forms.Design;
using JalveVex.Windows.Forms.Grids;

namespace JalveVex.Windows.Forms.Grids
{
    public class ButtonColumn : Column
    {
        /// <summary>
        /// When true, each button shows the cell's own text value and ButtonCaption is ignored; see
        /// GetButtonCaption.
        /// </summary>
        private bool cellValueAsButtonCaption = false;
        private string buttonCaption = string.Empty;

        private Image buttonImage;
        private ContentAlignment buttonImageAlign = ContentAlignment.MiddleCenter;
        private int buttonImageIndex = -1;

        public ButtonColumn()
            : base()
        {
            // Every constructor sets the cell background to the system control color so the button
            // face looks like a standard control; PaintCellValue falls back to the grid's
            // BackColor only if this is cleared to an empty color.
            CellBackColor = SystemColors.Control;
        }
        public ButtonColumn(string name)
            : base(name)
        {
            CellBackColor = SystemColors.Control;
        }
        public ButtonColumn(string name, string fieldName)
            : base(name, fieldName)
        {
            CellBackColor = SystemColors.Control;
        }

        public virtual bool CellValueAsButtonCaption
        {
            get
            {
                return cellValueAsButtonCaption;
            }
            set
            {
                if (cellValueAsButtonCaption != value)
                {
                    cellValueAsButtonCaption = value;
                    // Like the other appearance setters, this raises OnChanged only on a real
                    // change, requesting both a repaint and a recalculation.
                    OnChanged(InvalidationMode.Invalidate |
                        InvalidationMode.Recalculate, false);
                }
            }
        }
        /// <summary>
        /// Returns the fixed ButtonCaption unless CellValueAsButtonCaption is set, in which case
        /// the caption is the node's text in this column.
        /// </summary>
        protected virtual string GetButtonCaption(NodeBase node)
        {
            if (!CellValueAsButtonCaption)
            {
                return ButtonCaption;
            }
            else
            {
                return GetTextValue(node);
            }
        }
        [DefaultValue("")]
        public virtual string ButtonCaption
        {
            get
            {
                return buttonCaption;
            }
            set
            {
                if (buttonCaption != value)
                {
                    buttonCaption = value;
                    OnChanged(InvalidationMode.Invalidate |
                        InvalidationMode.Recalculate, false);
                }
            }
        }

        [DefaultValue((Image)null)]
        public virtual Image ButtonImage
        {
            get
            {
                return buttonImage;
            }
            set
            {
                if (buttonImage != value)
                {
                    buttonImage = value;
                    OnChanged(InvalidationMode.Invalidate |
                        InvalidationMode.Recalculate, false);
                }
            }
        }

        [DefaultValue(ContentAlignment.MiddleCenter)]
        public virtual ContentAlignment ButtonImageAlign
        {
            get
            {
                return buttonImageAlign;
            }
            set
            {
                if (buttonImageAlign != value)
                {
                    buttonImageAlign = value;
                    OnChanged(InvalidationMode.Invalidate |
                        InvalidationMode.Recalculate, false);
                }
            }
        }

        [TypeConverter(typeof(ImageIndexConverter))]
        [Editor("System.Windows.Forms.Design.ImageIndexEditor, System.Design", "System.Drawing.Design.UITypeEditor,System.Drawing")]
        [DefaultValue(-1)]
        public virtual int ButtonImageIndex
        {
            get
            {
                return buttonImageIndex;
            }
            set
            {
                if (buttonImageIndex != value)
                {
                    buttonImageIndex = value;
                    OnChanged(InvalidationMode.Invalidate |
                        InvalidationMode.Recalculate, false);
                }
            }
        }

        /// <summary>
        /// ButtonClick is raised on a completed mouse click or on Enter, and ButtonPress as soon as
        /// the left button goes down.
        /// </summary>
        public event ButtonColumnClickHandler ButtonClick;

        public event ButtonColumnClickHandler ButtonPress;

        /// <summary>
        /// ButtonEnabled and ButtonVisible let a handler answer per node; with no subscriber the
        /// button counts as enabled and visible.
        /// </summary>
        public event ButtonColumnHandler ButtonEnabled;

        public event ButtonColumnHandler ButtonVisible;

        protected virtual void OnButtonPress(NodeBase node)
        {
            if (ButtonPress != null)
            {
                ButtonPress(this, node);
            }
        }
        protected virtual void OnButtonClick(NodeBase node)
        {
            if (ButtonClick != null)
            {
                ButtonClick(this, node);
            }
        }

        [DefaultValue(true)]
        [Browsable(false)]
        public override bool ReadOnly
        {
            get
            {
                return true;
            }
        }

        protected virtual bool OnButtonEnabled(NodeBase node)
        {
            // With several subscribers, only the value returned by the last handler in the
            // multicast delegate counts.
            return ButtonEnabled == null || ButtonEnabled(this, node);
        }
        protected virtual bool OnButtonVisible(NodeBase node)
        {
            return ButtonVisible == null || ButtonVisible(this, node);
        }

        /// <summary>
        /// ButtonImage takes priority over ButtonImageIndex; an index of -1 or a missing ImageList
        /// gives no image.
        /// </summary>
        protected virtual Image GetButtonImage(NodeBase node)
        {
            if (buttonImage != null)
            {
                return buttonImage;
            }
            else if (buttonImageIndex != -1 && ImageList != null)
            {
                return ImageList.Images[buttonImageIndex];
            }
            return null;
        }
        protected virtual ColumnState GetButtonState(NodeBase node)
        {
            
            // PushedDown only for the node and column recorded by OnMouseDown, so a press in
            // another row or another button column leaves this cell drawn normal.
            ColumnState state = ((downedNode == node &&
                downedColumn == this) ? ColumnState.PushedDown : ColumnState.Normal);
            
            if (!OnButtonEnabled(node))
            {
                // Flags combine, so a pressed button that a handler reports as disabled is drawn
                // PushedDown | Disabled.
                state |= ColumnState.Disabled;
            }

            return state;
        }

        /// <summary>
        /// A hidden button falls back to the base column painting for that cell; otherwise empty
        /// cell colors are replaced by the grid's colors before drawing.
        /// </summary>
        public override void PaintCellValue(CellDrawInfo dci)
        {
            if (OnButtonVisible(dci.node))
            {
                FlyGrid grid = dci.grid.FlyGrid;

                DrawManager.DrawButton(dci.g, grid, GetButtonCaption(dci.node),
                    GetButtonImage(dci.node), TextAlign, buttonImageAlign,
                    dci.Font, CellBackColor.IsEmpty ? grid.BackColor : CellBackColor,
                    CellForeColor.IsEmpty ? grid.ForeColor : CellForeColor, ButtonStyle.Default,
                    GetButtonState(dci.node), this.StringFormat, dci.cellRect, dci.Preview, dci);
            }
            else
            {
                base.PaintCellValue(dci);
            }
        }

        public override bool HandleKeyDown(FlyGrid grid, NodeBase node, KeyEventArgs ke)
        {
            if (ke.KeyCode == Keys.Enter)
            {
                // Reports Enter as handled by this column so that OnKeyDown receives it and can
                // treat it as a click.
                return true;
            }
            return base.HandleKeyDown(grid, node, ke);
        }

        public override void OnKeyDown(FlyGrid grid, NodeBase node, KeyEventArgs ke)
        {
            // Enter clicks only an enabled, visible button; any other key, or a disabled or hidden
            // button, goes to the base handler.
            if (ke.KeyCode == Keys.Enter && OnButtonEnabled(node) && OnButtonVisible(node))
            {
                OnButtonClick(node);
            }
            else
            {
                base.OnKeyDown(grid, node, ke);
            }
        }

        public override void OnMouseDown(HitTestInfo hi, NodeBase node,
            MouseButtons button, Point pt)
        {
            if (button == MouseButtons.Left && OnButtonEnabled(node) && OnButtonVisible(node))
            {
                // Static, so only one button in the whole grid set can be pressed at a time.
                downedNode = node;
                downedColumn = this;

                if (hi.port != null && node != null)
                {
                    // Repaints the cell at once so the pushed look appears before the button is
                    // released.
                    hi.port.InvalidateCell(node, this);
                }

                OnButtonPress(node);
            }
            base.OnMouseDown(hi, node, button, pt);
        }
        public override void OnMouseUp(HitTestInfo hi, NodeBase node, MouseButtons button, Point pt)
        {
            // Clicks only if the release is on the node that was pressed in this column; a release
            // elsewhere just cancels the press.
            if (node != null && downedNode == node &&
                downedColumn == this)
            {
                OnButtonClick(downedNode);
            }
            if (hi.port != null && node != null)
            {
                hi.port.InvalidateCell(node, this);
            }

            // Cleared on every release, even one that did not click, so no cell stays drawn as
            // pushed.
            downedNode = null;
            downedColumn = null;

            base.OnMouseUp(hi, node, button, pt);
        }

        private static NodeBase downedNode = null;
        private static Column downedColumn = null;
        }

}
