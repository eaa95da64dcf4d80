using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using JalveVex.Windows.Forms.Data;
using JalveVex.Windows.Forms.Grids.EditSupport;

namespace JalveVex.Windows.Forms.Grids
{
    /// <summary>
    /// A column of a FlyGrid: shows and edits the nodes' values under its field name as text.
    /// </summary>
    public class Column : Component
    {
        private readonly string name;
        private readonly string fieldName;
        private FlyGrid grid;
        private bool readOnly;
        private Color cellBackColor = Color.Empty;
        private Color cellForeColor = Color.Empty;
        private ContentAlignment textAlign = ContentAlignment.MiddleLeft;
        private StringFormat stringFormat;
        private ImageList imageList;
        private EditorStyle editorStyle = EditorStyle.Default;
        private SummaryKind summaryKind = SummaryKind.None;

        ///<summary>
        ///Class constructor.
        ///</summary>
        public Column()
            : this(string.Empty)
        {
        }
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="name">Name part, shown in the header; also the field name.</param>
        public Column(string name)
            : this(name, name)
        {
        }
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="name">Name part.</param>
        /// <param name="fieldName">FieldName (the name of valuetable Column) property.</param>
        public Column(string name, string fieldName)
        {
            this.name = name;
            this.fieldName = fieldName;
        }

        internal string Name
        {
            get { return name; }
        }

        internal FlyGrid Grid
        {
            get { return grid; }
            set { grid = value; }
        }

        #region values

        /// <summary>
        /// The node's value under the field name of this column.
        /// </summary>
        public virtual object GetValue(NodeBase node)
        {
            return node[fieldName];
        }

        /// <summary>
        /// Stores the value in the node under the field name of this column.
        /// </summary>
        public virtual void SetValue(NodeBase node, object value)
        {
            node[fieldName] = value;
            OnChanged(InvalidationMode.Paint, false);
        }

        /// <summary>
        /// The text that the cell of the node shows.
        /// </summary>
        public virtual string GetTextValue(NodeBase node)
        {
            return GetTextValue(GetValue(node));
        }

        /// <summary>
        /// Replaces a value with a string ready to be displayed in the cell.
        /// </summary>
        public virtual string GetTextValue(object value)
        {
            return value == null ? string.Empty : value.ToString();
        }

        /// <summary>
        /// The text that the editor starts with.
        /// </summary>
        public virtual string GetEditValue(NodeBase node)
        {
            return GetTextValue(node);
        }

        /// <summary>
        /// The type of the node's value in this column.
        /// </summary>
        public virtual Type OnGetDataType(NodeBase node)
        {
            return typeof(object);
        }

        /// <summary>
        /// The editor that F4 opens for the node: the one that the data type has, or null.
        /// </summary>
        protected virtual UITypeEditor OnGetUIEditor(NodeBase node)
        {
            return TypeDescriptor.GetEditor(OnGetDataType(node), typeof(UITypeEditor)) as UITypeEditor;
        }

        /// <summary>
        /// The context that converters and UI editors get for the node's cell.
        /// </summary>
        protected virtual ITypeDescriptorContext GetContext(NodeBase node)
        {
            return new InternalContext(this, null, node);
        }

        /// <summary>
        /// Answers the FlyGrid this column belongs to, and the services of its site.
        /// </summary>
        protected override object GetService(Type service)
        {
            if (service == typeof(FlyGrid))
            {
                return grid;
            }
            return base.GetService(service);
        }

        #endregion

        #region appearance

        /// <summary>
        /// Specifies whether the values of this column can't be changed in the grid.
        /// </summary>
        [DefaultValue(false)]
        public virtual bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }

        /// <summary>
        /// The grid's read-only level, after the column's and the node's: true when the grid is ReadOnly.
        /// </summary>
        protected virtual bool OnIsReadOnly(FlyGrid grid, NodeBase node)
        {
            return grid != null && (grid.Options & FlyGridOptions.ReadOnly) != 0;
        }

        /// <summary>
        /// Tells the grid that the column has changed; the grid lays out its cells at each paint,
        /// so every mode repaints it.
        /// </summary>
        /// <param name="mode">What changed.</param>
        /// <param name="immediate">True to repaint before returning.</param>
        protected void OnChanged(InvalidationMode mode, bool immediate)
        {
            if (grid != null)
            {
                grid.Invalidate();
                if (immediate)
                {
                    grid.Update();
                }
            }
        }

        public Color CellBackColor
        {
            get { return cellBackColor; }
            set { cellBackColor = value; OnChanged(InvalidationMode.Paint, false); }
        }

        public Color CellForeColor
        {
            get { return cellForeColor; }
            set { cellForeColor = value; OnChanged(InvalidationMode.Paint, false); }
        }

        [DefaultValue(ContentAlignment.MiddleLeft)]
        public ContentAlignment TextAlign
        {
            get { return textAlign; }
            set { textAlign = value; stringFormat = null; OnChanged(InvalidationMode.Paint, false); }
        }

        /// <summary>
        /// The format of the cells' text: on one line, aligned by TextAlign.
        /// </summary>
        public StringFormat StringFormat
        {
            get
            {
                if (stringFormat == null)
                {
                    stringFormat = new StringFormat(StringFormatFlags.NoWrap);
                    stringFormat.Trimming = StringTrimming.EllipsisCharacter;
                    stringFormat.Alignment = DrawManager.Horizontal(textAlign);
                    stringFormat.LineAlignment = DrawManager.Vertical(textAlign);
                }
                return stringFormat;
            }
        }

        public ImageList ImageList
        {
            get { return imageList; }
            set { imageList = value; OnChanged(InvalidationMode.Paint, false); }
        }

        [DefaultValue(EditorStyle.Default)]
        public EditorStyle EditorStyle
        {
            get { return editorStyle; }
            set { editorStyle = value; }
        }

        /// <summary>
        /// The summary that the grid's footer shows under this column.
        /// </summary>
        [DefaultValue(SummaryKind.None)]
        public SummaryKind SummaryKind
        {
            get { return summaryKind; }
            set { summaryKind = value; OnChanged(InvalidationMode.Recalculate, false); }
        }

        internal Color GetCellBackColor()
        {
            return cellBackColor.IsEmpty ? grid.BackColor : cellBackColor;
        }

        internal Color GetCellForeColor(CellDrawInfo dci)
        {
            if (dci.cellSelected)
            {
                return SystemColors.HighlightText;
            }
            return cellForeColor.IsEmpty ? dci.grid.FlyGrid.ForeColor : cellForeColor;
        }

        /// <summary>
        /// Paints the cell's text over the background that the grid has filled.
        /// </summary>
        public virtual void PaintCellValue(CellDrawInfo dci)
        {
            using (Brush brush = new SolidBrush(GetCellForeColor(dci)))
            {
                dci.g.DrawString(GetTextValue(dci.node), dci.Font, brush, dci.cellRect, StringFormat);
            }
        }

        #endregion

        #region summary

        /// <summary>
        /// Retrieves a string for displaying in a footer.
        /// </summary>
        /// <param name="kind">SummaryKind being calculated.</param>
        /// <param name="summaryValue">Value returned from the summary calculator (could be null).</param>
        protected virtual string FormatSummary(SummaryKind kind, object summaryValue)
        {
            return summaryValue == null ? "?" : GetTextValue(summaryValue);
        }

        /// <summary>
        /// The footer's text: the summary of the nodes' values that are not null.
        /// </summary>
        internal string GetSummaryText(IEnumerable<NodeBase> nodes)
        {
            List<object> values = nodes.Select(GetValue).Where(value => value != null).ToList();
            object summary = null;
            if (summaryKind == SummaryKind.Count)
            {
                summary = values.Count;
            }
            else if (values.Count > 0)
            {
                summary = values.Sum(value => Convert.ToDecimal(value));
            }
            return FormatSummary(summaryKind, summary);
        }

        #endregion

        #region event handling

        /// <summary>
        /// The cell of the node in port coordinates.
        /// </summary>
        public Rectangle GetEditableCellRect(FlyGridViewPort rootPort, FlyGridViewPort port, NodeBase node)
        {
            return port.GetCellRect(node, this);
        }

        /// <summary>
        /// Called to process a mouse click in the cell of this Column element.
        /// </summary>
        /// <returns>Returns true if the click was completely handled and was absorbed.</returns>
        public virtual bool OnCellClick(FlyGrid grid, NodeBase node, Point clickPt)
        {
            return false;
        }

        public virtual void OnMouseDown(HitTestInfo hi, NodeBase node, MouseButtons button, Point pt)
        {
        }

        public virtual void OnMouseUp(HitTestInfo hi, NodeBase node, MouseButtons button, Point pt)
        {
        }

        /// <summary>
        /// Determines if the key is recognized: Enter.
        /// </summary>
        /// <returns>True if the key event should be absorbed and OnKeyDown invoked.</returns>
        public virtual bool HandleKeyDown(FlyGrid grid, NodeBase node, KeyEventArgs ke)
        {
            return ke.KeyCode == Keys.Enter;
        }

        /// <summary>
        /// Initiates editing on Enter, unless the cell is read-only. Changes to next row on Shift-Enter.
        /// </summary>
        public virtual void OnKeyDown(FlyGrid grid, NodeBase node, KeyEventArgs ke)
        {
            if (ke.KeyCode != Keys.Enter)
            {
                return;
            }
            if (ke.Shift)
            {
                grid.MoveCurrentCell(0, 1);
            }
            else if (!ReadOnly && (node == null || !node.ReadOnly) && !OnIsReadOnly(grid, node))
            {
                InplaceEditor editor = new InplaceEditor(grid, this, node);
                OnEditorSetup(editor.TextBox);
                if (EditorStyle == EditorStyle.AutoComboBox)
                {
                    DropDown(editor, node);
                }
            }
        }

        /// <summary>
        /// Called when the editor opens for a cell of this column.
        /// </summary>
        protected virtual void OnEditorSetup(TextBox editor)
        {
        }

        /// <summary>
        /// Up in the editor: steps the node's value up.
        /// </summary>
        public virtual void IncrementValue(object sender, NodeBase node, IServiceProvider provider)
        {
        }

        /// <summary>
        /// Down in the editor: steps the node's value down.
        /// </summary>
        public virtual void DecrementValue(object sender, NodeBase node, IServiceProvider provider)
        {
        }

        /// <summary>
        /// F4 or Alt+Down in the editor: the column's own drop-down, else its UI editor, whose result is stored.
        /// </summary>
        internal void DropDown(InplaceEditor editor, NodeBase node)
        {
            ISupportsCustomDropDown custom = this as ISupportsCustomDropDown;
            if (custom != null)
            {
                custom.EditInDropDown(editor, node);
                return;
            }
            UITypeEditor uiEditor = OnGetUIEditor(node);
            if (uiEditor != null)
            {
                object value = GetValue(node);
                object newValue = uiEditor.EditValue(GetContext(node), editor, value);
                if (!Equals(value, newValue))
                {
                    SetValue(node, newValue);
                    editor.UpdateDropDownEditor();
                }
            }
        }

        #endregion
    }
}
