using System;
using JalveVex.Windows.Forms.Grids.EditSupport;
using JalveVex.Windows.Forms.Data;
using System.ComponentModel;
using System.Globalization;
using JalveVex.Windows.Forms.Grids;
namespace JalveVex.Windows.Forms.Grids {
	/// <summary>
	/// Base class for numeric columns.
	/// </summary>
	[DesignTimeVisible(false)]
	public class NumberColumnBase : Column {
		///<summary>
		///Class constructor.
		///</summary>
		public NumberColumnBase() {
		}
		/// <summary>
		/// Class constructor.
		/// </summary>
		/// <param name="name">Name part.</param>
		public NumberColumnBase(string name) : base(name) {
		}
		/// <summary>
		/// Class constructor.
		/// </summary>
		/// <param name="name">Name part.</param>
		/// <param name="fieldName">FieldName (the name of valuetable Column) property.</param>
		public NumberColumnBase(string name, string fieldName) : base(name, fieldName) {
		}
		/// <summary>
		/// Text of format string that defines format of numeric values.
		/// </summary>
		[Localizable(true)]
		public virtual string FormatString {
			get { return string.Empty; }
			set { }
		}

		/// <summary>
		/// This function supplies text to be displayed in edit mode for provided node.
		/// </summary>
		/// <param name="node">Node for which the text is returned.</param>
		/// <returns>Text to display.</returns>
		public override string GetEditValue(NodeBase node) {
			return base.GetTextValue(node);
		}

		internal virtual string InternalGetTextValue(IFormattable v) {
			if (v == null)
				return "Value can't be formatted."; //This string will only appear in error cases.
			else
				return v.ToString(FormatString, NumberFormatInfo.CurrentInfo);
		}

		/// <summary>
		/// Replaces your value (that could be any type of object) with a string
		/// ready to be displayed in the cell.
		/// </summary>
		/// <param name="value">Value to be formatted (returned from the <see cref="Column.GetValue"/>),
		/// it could be even null.</param>
		/// <returns>Resulting string. Shouldn't be null.</returns>
		public override string GetTextValue(object value) {
			IFormattable formattable = value as IFormattable;
			if (formattable == null) {
				if (value == null)
					return string.Empty;
				else
					return value.ToString(); //couldn't convert, so we just display what we've got
			}
			return InternalGetTextValue(formattable);
		}

		/// <summary>
		/// Retrieves a string for displaying in a footer.
		/// </summary>
		/// <param name="kind">SummaryKind being calculated.</param>
		/// <param name="summaryValue">Value returned from the summary calculator (could be null).</param>
		/// <returns>Resulting string.</returns>
		protected override string FormatSummary(SummaryKind kind, object summaryValue) {
			string prefix = kind != SummaryKind.Count ? kind.ToString().ToUpper() + "=" : string.Empty;
			string res = prefix;
			if (summaryValue != null)
				res += InternalGetTextValue(summaryValue as IFormattable);
			else
				res += "?";
			return res;
		}
	}
}
