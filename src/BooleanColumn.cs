/*
 * Shows each cell's value as a check box and flips it when the box is clicked or Space is pressed.
 * Painting tries the grid's stylist first, then themed drawing, then plain drawing, and all three
 * read the same flags from GetCheckBoxState. Clicks and Space keys pass the same read-only check
 * before writing SetValue(node, SwitchValue(node)). HandleKeyDown must claim Space so that
 * OnKeyDown is later called for it. Any value that Convert.ToBoolean rejects counts as unchecked.
 */
using System;
using JalveVex.Windows.Forms.Data;
using System.Drawing;
using System.ComponentModel;
using JalveVex.Windows.Forms.DataRoot;
using System.Windows.Forms;
using JalveVex.Windows.Forms;
using JalveVex.Windows.Forms.Grids;
using JalveVex.Windows.Forms.Grids.EditSupport;
using JalveVex.Windows.Drawing;
namespace JalveVex.Windows.Forms.Grids {
	/// <summary>
	/// Describes a Column with CheckBoxes
	/// </summary>
	public class BooleanColumn : GraphicsColumn {
		/// <summary>
		/// Backs SupportNulls; while false, a cell whose value is null draws no check box at all.
		/// </summary>
		private bool supportNulls;
		///<summary>
		///Class constructor.
		///</summary>
		public BooleanColumn() {
		}
		/// <summary>
		/// Class constructor.
		/// </summary>
		/// <param name="name">Name part.</param>
		public BooleanColumn(string name) : base(name) {
		}
		/// <summary>
		/// Class constructor.
		/// </summary>
		/// <param name="name">Name part.</param>
		/// <param name="fieldName">FieldName (the name of valuetable Column) property.</param>
		public BooleanColumn(string name, string fieldName) : base(name, fieldName) {
		}

		#region override drawing

		protected override Size GetImagesSize() {
			// The image area is square, with each side equal to the check box width.
			return new Size(DrawManager.CheckBoxWidth(), DrawManager.CheckBoxWidth());
		}		

		protected override void PaintTextInCell(CellDrawInfo dci, Brush bkBrush, Color foreColor) {
			// A null value is painted only when nulls are supported, and it then shows unchecked
			// because GetBooleanValue returns false for it.
			if (GetValue(dci.node) != null || SupportNulls) {
				Rectangle r = GetImageRectangle(null, dci.cellRect);
				// The whole cell is refilled with the background brush only when all of these
				// hold: the grid is focused, this is the selected current column, FullRowSelect is
				// set and RowSelect is not.
				if (dci.grid.Focused && dci.cellSelected 
					&& dci.col == dci.grid.Columns.CurrentColumn 
					&& (dci.grid.FlyGrid.Options & FlyGridOptions.RowSelect) == 0 
					&& (dci.grid.FlyGrid.Options & FlyGridOptions.FullRowSelect) != 0) {
					dci.g.FillRectangle(bkBrush, dci.cellRect);
				}
				Stylist stylist = dci.grid.FlyGrid.Stylist;
				CheckBoxState checkBoxState = GetCheckBoxState(dci.node);
				if (stylist != null) {
					StylistDrawInfo cbdi = new StylistDrawInfo(dci.grid.FlyGrid, dci.g, r, dci.RightToLeft,
											  Parts.CheckBox, (int)checkBoxState);
					// Returning here stops a second box from being drawn once the stylist has
					// drawn one.
					if (stylist.SupportsDrawing(cbdi)) {
						stylist.Draw(cbdi);
						return;
					}
				}
				// Themed drawing needs both the XpGrid style and application theming; any other
				// combination uses plain drawing.
				if (dci.grid.FlyGrid.Style == GridStyle.XpGrid
					&& FlyGrid.AppThemed) {
					DrawManager.DrawCheckBoxThemed(dci.g, dci.grid.FlyGrid.Handle, r,
						(checkBoxState & CheckBoxState.Checked) != 0,
						(checkBoxState & CheckBoxState.Pushed) != 0, (checkBoxState & CheckBoxState.Intermediate) != 0);
				}
				else {
					// The last argument is true for every style except HighlightGrid.
					DrawManager.DrawCheckBox(dci.g, r,
						(checkBoxState & CheckBoxState.Checked) != 0,
						(checkBoxState & CheckBoxState.Pushed) != 0, (checkBoxState & CheckBoxState.Intermediate) != 0,
						(dci.grid.FlyGrid.Style != GridStyle.HighlightGrid));
				}
			}
		}

		/// <summary>
		/// Specifies whether null values are allowed in this Column.
		/// </summary>
		[DefaultValue(false)]
		public bool SupportNulls {
			get { return this.supportNulls; }
			set {
				if (this.supportNulls != value) {
					this.supportNulls = value;
					// Repaint is requested only on a real change, so assigning the current value
					// does nothing.
					OnChanged(InvalidationMode.Paint, false);
				}
			}
		}

		#endregion

		#region event handling

		/// <summary>
		/// Called to process a mouse click in the cell of this Column element.
		/// </summary>
		/// <param name="grid">Associated FlyGrid instance.</param>
		/// <param name="node">A node for which the column pressed.</param>
		/// <param name="clickPt">Clicked client point</param>
		/// <returns>Returns true if the click was completely handled and was absorbed.</returns>
		public override bool OnCellClick(FlyGrid grid, NodeBase node, Point clickPt) {
			// Editing needs the column, the node if there is one, and OnIsReadOnly to all allow
			// it; both key handlers use the same check.
			if (!this.ReadOnly && (node == null || !node.ReadOnly) && !OnIsReadOnly(grid, node)) {
				FlyGridViewPort port = grid.ActivePort;
				// The editable cell rectangle is shifted by the port's location before hit-testing
				// the box against clickPt.
				Rectangle r = GetEditableCellRect(grid.ActiveRootPort, port, node);
				r.Offset(port.Location);
				if (this.GetImageRectangle(null, r).Contains(clickPt)) {
					// A click on the box is absorbed after toggling; a click elsewhere in the cell
					// goes to the base handler.
					SetValue(node, SwitchValue(node));
					return true;
				}
				else
					return base.OnCellClick(grid, node, clickPt);
			}
			// A cell that cannot be edited leaves the click unhandled.
			return false;
		}

		/// <summary>
		/// Determines if the key is recognized. Reserves Space and Enter keys.
		/// Base class must be called to process Enter/Shift-Enter combination.
		/// </summary>
		/// <param name="grid">Associated FlyGrid instance.</param>
		/// <param name="node">Node being edited.</param>
		/// <param name="ke">Key Event Data.</param>
		/// <returns>True if the key event should be absorbed and 
		/// it is necessary to invoke OnKeyDown .</returns>
		public override bool HandleKeyDown(FlyGrid grid, NodeBase node, KeyEventArgs ke) {
			if (!this.ReadOnly && (node == null || !node.ReadOnly) && !OnIsReadOnly(grid, node)) {
				// Returning true for Space makes OnKeyDown receive it; Enter and other keys are
				// left to the base class.
				if (ke.KeyCode == Keys.Space) {
					return true;
				}
			}
			return base.HandleKeyDown(grid, node, ke);
		}

		/// <summary>
		/// Called to process a KeyDown event in the cell of this Column element.
		/// Changes the associated node cellvalue on Space key.
		/// Initiates Editing on Enter. Changes to next row on shift-Enter.
		/// </summary>
		/// <param name="grid">Associated FlyGrid instance.</param>
		/// <param name="node">Node at the current cell.</param>
		/// <param name="ke">Key Event Data</param>
		public override void OnKeyDown(FlyGrid grid, NodeBase node, KeyEventArgs ke) {
			if (!this.ReadOnly && (node == null || !node.ReadOnly) && !OnIsReadOnly(grid, node)) {
				if (ke.KeyCode == Keys.Space) {
					// Returning after the toggle keeps the base handler from also acting on Space.
					SetValue(node, SwitchValue(node));
					return;
				}
			}
			base.OnKeyDown(grid, node, ke);
		}
		
		#endregion

		#region helpers

		/// <summary>
		/// Gathers information about check box state
		/// </summary>
		/// <param name="node">Represents a checkbox.</param>
		/// <returns>Checkbox state value.</returns>
		protected virtual CheckBoxState GetCheckBoxState(NodeBase node) {
			// Only Checked or no flags are returned here; Pushed and Intermediate can come only
			// from overrides.
			if (GetBooleanValue(node))
				return CheckBoxState.Checked;
			else
				return 0;
		}

		bool GetBooleanValue(NodeBase e) {
			try {
				// For example, true or "True" gives true, while a string such as "abc" throws, is
				// caught, and gives false.
				return Convert.ToBoolean(GetValue(e));
			}
			catch {
				//No value or not a boolean
				return false;
			}
		}

		/// <summary>
		/// Switches cell value on to off and back.
		/// </summary>
		/// <param name="node">A node that contains the value to switch.</param>
		/// <returns>
		/// The new value (boolean).
		/// </returns>
		protected virtual object SwitchValue(NodeBase node) {
			// Because a null or unconvertible value reads as false, a single toggle writes true to
			// it.
			return !GetBooleanValue(node);
		}
		#endregion

	}

}
