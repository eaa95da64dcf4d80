/*
 * Provides a date-and-time column whose text is formatted and parsed with one format string and
 * whose value can be edited in a drop-down calendar or stepped with increment and decrement
 * commands. Values set on the column, whether text, DateTime or other data, go through
 * ConvertDataToInternalValue before storage, so the text written back by the calendar and by the
 * step commands must parse with FormatString. EditInDropDown stores the drop-down service and node
 * in fields that the calendar's event handlers later read to write the chosen date and close the
 * drop-down. IncrementValue and DecrementValue find the date part under the caret by expanding the
 * standard format into its culture pattern. They then add one unit of that part and wrap between
 * MinValue and MaxValue.
 */
using System;
using JalveVex.Windows.Forms.Data;
using System.ComponentModel;
using System.Drawing.Design;
using JalveVex.Windows.Forms.Design;

using System.Windows.Forms;
using JalveVex.Windows.Forms.Grids;
using System.Globalization;

namespace JalveVex.Windows.Forms.Grids
{
    [DesignTimeVisible(false)]
    public class DateTimeColumnBase : NumberColumnBase
    {
        public DateTimeColumnBase()
            : base()
        {
        }
        public DateTimeColumnBase(string name)
            : base(name)
        {
        }
        public DateTimeColumnBase(string name, string fieldName)
            : base(name, fieldName)
        {
        }

        /// <summary>
        /// A value that is not IFormattable yields a fixed message in place of text; otherwise the
        /// text is formatted with FormatString and the current culture's date settings.
        /// </summary>
        internal override string InternalGetTextValue(IFormattable f)
        {
            if (f == null)
            {
                return "Value can't be formatted.";
            }
            return f.ToString(FormatString, DateTimeFormatInfo.CurrentInfo);
        }
    }

    public class DateTimeColumn 
            : DateTimeColumnBase, ISupportsCustomDropDown
    {
        /// <summary>
        /// Standard "g" pattern: the culture's short date followed by its short time.
        /// </summary>
        private string formatString = "g";

        /// <summary>
        /// Set by EditInDropDown and read by mc_KeyDown and mc_DateSelected, so they describe only
        /// the most recent drop-down.
        /// </summary>
        private IDropDownService service;
        private NodeBase node;

        public DateTimeColumn()
            : base()
        {
        }
        public DateTimeColumn(string name)
            : base(name)
        {
        }
        public DateTimeColumn(string name, string fieldName)
            : base(name, fieldName)
        {
        }

        #region IObjectWithFormat Members

        [Editor("JalveVex.Windows.Forms.Design.DateTimeFormatStringEditor, JalveVex.FlyGrid.Design", typeof(UITypeEditor))]
        [DefaultValue("g")]
        public override string FormatString
        {
            get
            {
                return formatString;
            }
            set
            {
                if (formatString != value)
                {
                    formatString = value;

                    OnChanged(InvalidationMode.Invalidate | 
                        InvalidationMode.Recalculate, false);
                }
            }
        }

        #endregion

        public override string GetEditValue(NodeBase node)
        {
            // The edit text is the same formatted text as the display text, so it can be parsed
            // back with ParseExact when the edit is committed.
            return base.GetTextValue(node);
        }

        /// <summary>
        /// Null, DBNull and empty strings become null; DateTime values pass through unchanged;
        /// strings are trimmed and parsed exactly against FormatString; anything else goes through
        /// Convert.ToDateTime.
        /// </summary>
        private object ConvertDataToInternalValue(object data)
        {
            try
            {
                if (data == null || data == DBNull.Value || (data as string) == string.Empty)
                {
                    return null;
                }
                else if (data is DateTime)
                {
                    return data;
                }
                else if (data is string && FormatString != string.Empty)
                {
                    // With FormatString "d" and an en-US culture, " 3/5/2024 " is trimmed and
                    // parsed to March 5; a null provider means the current culture's patterns are
                    // used.
                    return DateTime.ParseExact((data as string).Trim(),
                        FormatString, null);
                }
                return (data is DBNull) ?
                    DateTime.Today : Convert.ToDateTime(data);
            }
            catch
            {
            }
            // Any failure inside the try is swallowed and reported instead as an
            // ArithmeticException naming the offending data.
            throw new ArithmeticException(
                string.Format("Can't convert data: {0}", data));
        }

        public override void SetValue(NodeBase node, object value)
        {
            // Every stored value passes through the conversion, so a string that does not match
            // FormatString is rejected with that exception.
            base.SetValue(node, ConvertDataToInternalValue(value));
        }

        protected virtual void OnSetupDropDownControl(Control ctl)
        {
        }
        public void EditInDropDown(IServiceProvider provider, NodeBase node)
        {
            // Without an IDropDownService nothing is shown; the service and node are kept in
            // fields for the calendar's event handlers.
            service = provider.GetService(typeof(IDropDownService)) as IDropDownService;
            if (service != null)
            {
                this.node = node;
    
                MonthCalendar mc = new MonthCalendar();
                try
                {
                    object value = GetValue(node);
                    if (value != null)
                    {
                        // The current value is run through the same conversion so a stored string
                        // also seeds the calendar; any failure here is swallowed and the calendar
                        // opens on its own default date.
                        mc.SelectionStart =
                            (DateTime)ConvertDataToInternalValue(value);
                        mc.SelectionEnd = mc.SelectionStart;
                    }

                    OnSetupDropDownControl(mc);
                }
                catch { }
                // A one-day selection means SelectionStart alone is the chosen date.
                mc.MaxSelectionCount = 1;
                mc.KeyDown += new KeyEventHandler(mc_KeyDown);
                mc.DateSelected += new DateRangeEventHandler(mc_DateSelected);

                service.DropDownControl(mc, this, EditorStyle == EditorStyle.AutoComboBox);
            }
        }

        /// <summary>
        /// Enter commits the highlighted date and closes the drop-down; Escape closes it without
        /// writing anything.
        /// </summary>
        private void mc_KeyDown(object sender, KeyEventArgs e)
        {
            if (service != null)
            {
                if (e.KeyCode == Keys.Enter)
                {
                    MonthCalendar mc = sender as MonthCalendar;

                    SetValue(node, mc.SelectionStart);
                    service.UpdateDropDownEditor();
                }
                if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
                {
                    service.CloseDropDown();
                }
            }
        }

        /// <summary>
        /// A mouse pick commits at once, using the start of the selected range.
        /// </summary>
        private void mc_DateSelected(object sender, DateRangeEventArgs e)
        {
            SetValue(node, e.Start);
            service.UpdateDropDownEditor();
            service.CloseDropDown();
        }

        /// <summary>
        /// Used only as the wrap points of IncrementValue and DecrementValue; SetValue does not
        /// check stored values against them.
        /// </summary>
        private DateTime maxValue = DateTime.MaxValue;
        private DateTime minValue = DateTime.MinValue;

        public DateTime MaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {
                maxValue = value;
            }
        }
        public DateTime MinValue
        {
            get
            {
                return minValue;
            }
            set
            {
                minValue = value;
            }
        }

        /// <summary>
        /// Maps a one-letter standard format to the current culture's full pattern so
        /// ApplyStepOnSelection can read each field letter; a custom pattern is returned as is.
        /// </summary>
        private string ExpandFormatString()
        {
            string formatString = FormatString;
            switch (FormatString)
            {
                case "d" :
                    formatString = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                    break;
                case "D":
                    formatString = CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern;
                    break;
                case "t" :
                    formatString = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                    break;
                case "T":
                    formatString = CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
                    break;
                case "f":
                    formatString = CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern + " " +
                        CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                    break;
                case "F":
                case "U":
                    formatString = CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern;
                    break;
                case "g":
                    formatString = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " +
                        CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                    break;
                case "G":
                    formatString = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " +
                        CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
                    break;
                case "m":
                case "M":
                    formatString = CultureInfo.CurrentCulture.DateTimeFormat.MonthDayPattern;
                    break;
                case "r":
                case "R":
                    formatString = CultureInfo.CurrentCulture.DateTimeFormat.RFC1123Pattern;
                    break;
                case "s":
                    formatString = CultureInfo.CurrentCulture.DateTimeFormat.SortableDateTimePattern;
                    break;
                case "u":
                    formatString = CultureInfo.CurrentCulture.DateTimeFormat.UniversalSortableDateTimePattern;
                    break;
                case "Y":
                case "y":
                    formatString = CultureInfo.CurrentCulture.DateTimeFormat.YearMonthPattern;
                    break;
            }
            return formatString;
        }
        private DateTime ApplyStepOnSelection(DateTime data, Selection sel, int step)
        {
            // Finds the pattern letter under the caret by formatting ever longer prefixes of the
            // pattern until the text grows past the caret position. Example: pattern "dd.MM.yyyy",
            // date 05.03.2024, caret at 4. The prefix "dd.M" gives "05.3" (length 4), and "dd.MM"
            // gives "05.03" (length 5 > 4). The loop stops at pos 4, the letter is "M", and one
            // month is added.
            string formatString = ExpandFormatString();

            // the index in the pattern of the part whose text holds the caret
            int pos = 0;
            while (pos < formatString.Length - 1)
            {
                try
                {
                    // A one-letter prefix such as "d" would be read as a standard format, so "%"
                    // forces it to be taken as a single custom specifier.
                    if (data.ToString((pos == 0 ? "%" : "") + formatString.Substring(0, pos + 1),
                        DateTimeFormatInfo.CurrentInfo).Length > sel.Start)
                    {
                        break;
                    }
                }
                catch (FormatException)
                {
                    // the pattern is cut inside a quoted text
                }
                pos++;
            }
            if (pos >= formatString.Length)
            {
                pos = formatString.Length - 1;
            }

            string cur = formatString.Substring(pos, 1);
            // A caret on a ":" or "/" separator steps the field just before it, so "HH:mm" with
            // the caret on the colon changes the hour.
            if (cur == ":" || cur == "/")
            {
                cur = formatString.Substring(pos - 1, 1);
            }

            if (cur == "y")
            {
                data = data.AddYears(step);
            }
            else if (cur == "M")
            {
                data = data.AddMonths(step);
            }
            else if (cur == "d")
            {
                data = data.AddDays(step);
            }
            else if (cur == "h" || cur == "H")
            {
                data = data.AddHours(step);
            }
            else if (cur == "m")
            {
                data = data.AddMinutes(step);
            }
            else if (cur == "s")
            {
                data = data.AddSeconds(step);
            }
            else if (cur == "f")
            {
                // one unit of the fraction's last digit
                int start = formatString.Substring(0, pos).TrimEnd('f').Length;
                // Counts the run of "f" letters that holds the caret. With "ss.fff" the count is
                // 3, so the step is 10^(7-3) = 10,000 ticks, one millisecond.
                int digits = formatString.Substring(start).Length -
                    formatString.Substring(start).TrimStart('f').Length;
                data = data.AddTicks(step * (long)Math.Pow(10, 7 - digits));
            }
            else if (cur == "t")
            {
                // The AM/PM designator is stepped by shifting twelve hours.
                data = data.AddHours(step * 12);
            }

            return data;
        }
        public override void IncrementValue(object sender, 
            NodeBase node, IServiceProvider provider)
        {
            // Nothing happens without an IEditSelectionService. An empty value or one already at
            // MaxValue wraps to MinValue. Otherwise the field under the caret is advanced by one.
            object data = GetValue(node);
            bool resetValue = (data == null) || (data == DBNull.Value);
            DateTime value = resetValue ? DateTime.MinValue : Convert.ToDateTime(data);
            
            IEditSelectionService s =
                provider.GetService(typeof(IEditSelectionService)) as IEditSelectionService;
            Selection sel = Selection.Empty;
            if (s != null)
            {
                if (resetValue || value == maxValue)
                {
                    value = minValue;
                }
                else
                {
                    sel = s.GetSelection();

                    value = ApplyStepOnSelection(value, sel, 1);
                }
                
                // The new date is formatted and stored as text, which SetValue parses back. The
                // old selection start and length are then reapplied to the new text so the caret
                // stays on the same field for repeated steps.
                string res = base.InternalGetTextValue(value);
                SetValue(node, res );
                s.Select(res, sel.Start, sel.Length);
            }
        }

        public override void DecrementValue(object sender, 
            NodeBase node, IServiceProvider provider)
        {
            // Mirror of IncrementValue: an empty value or one at MinValue wraps to MaxValue, and
            // otherwise the field under the caret goes back one unit.
            object data = GetValue(node);
            bool resetValue = (data == null) || (data == DBNull.Value);
            DateTime value = resetValue ? DateTime.MinValue : Convert.ToDateTime(data);
            
            IEditSelectionService s =
                provider.GetService(typeof(IEditSelectionService)) as IEditSelectionService;
            Selection sel = Selection.Empty;
            if (s != null)
            {
                if (resetValue || value == minValue)
                {
                    value = maxValue;
                }
                else
                {
                    sel = s.GetSelection();

                    value = ApplyStepOnSelection(value, sel, -1);
                }
                string res = base.InternalGetTextValue(value);
                SetValue(node, res);
                s.Select(res, sel.Start, sel.Length);
            }

        }
    }

}
