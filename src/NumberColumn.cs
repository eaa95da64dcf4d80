/*
 * Provides a numeric column whose stored values are always converted to the single type chosen by
 * NumberType. Edit text can be shown unformatted so it parses back easily. IncrementValue and
 * DecrementValue step the value by a unit chosen from the caret's position after the decimal
 * separator. They wrap between MinValue and MaxValue and write the result back through SetValue.
 * Both use the edit-selection service to keep the caret in place after the text changes, and they
 * do nothing when that service is missing.
 */
using System;
using System.Windows.Forms;
using JalveVex.Windows.Forms.Data;
using JalveVex.Windows.Forms.Design;
using JalveVex.Windows.Forms.Grids;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using JalveVex.Windows.Forms;

namespace JalveVex.Windows.Forms.Grids
{
    public class NumberColumn : NumberColumnBase
    {
        /// <summary>
        /// Default "G" is the general numeric format.
        /// </summary>
        private string formatString = "G";
        /// <summary>
        /// When true, the editor receives the raw number without the display format, so "N2" text
        /// such as "1,234.50" is edited as "1234.5".
        /// </summary>
        private bool noFormatEditValue = true;

        /// <summary>
        /// Held as plain objects; they are converted to NumberType whenever they are compared with
        /// a value.
        /// </summary>
        private object maxValue = 100;
        private object minValue = 0;
        private TypeCode numberType = TypeCode.Int32;

        public NumberColumn()
            : base()
        {
        }
        public NumberColumn(string name)
            : base(name)
        {
        }
        public NumberColumn(string name, string fieldName)
            : base(name, fieldName)
        {
        }

        #region IObjectWithFormat Members

        [Editor("JalveVex.Windows.Forms.Design.FormatStringEditor, JalveVex.FlyGrid.Design", typeof(UITypeEditor))]
        [DefaultValue("G")]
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

        public override void SetValue(NodeBase node, object value)
        {
            try
            {
                // Null and empty strings are stored as null; a value of another type is converted
                // with the current culture's number settings, so "12.5" becomes 12.5 only where
                // "." is the decimal separator.
                if (value == null || (value as string) == string.Empty)
                {
                    value = null;
                }
                else if (numberType != Convert.GetTypeCode(value))
                {
                    value = Convert.ChangeType(value, numberType,
                        NumberFormatInfo.CurrentInfo);
                }
            }
            catch
            {
                // Any conversion failure, including a string that is not a number or a value out
                // of the target type's range, is reported as an ArithmeticException naming the
                // value.
                throw new ArithmeticException(
                    string.Format("Can't convert data: {0}", value));
            }

            base.SetValue(node, value);
        }
        [DefaultValue(true)]
        public virtual bool NoFormatEditValue
        {
            get
            {
                return noFormatEditValue;
            }
            set
            {
                noFormatEditValue = value;
            }
        }
        public override string GetEditValue(NodeBase node)
        {
            // Non-formattable data yields an empty string when the cell is empty and a fixed
            // message otherwise; formattable data uses its general format.
            if (noFormatEditValue)
            {
                object data = GetValue(node);
                IFormattable f = data as IFormattable;
                if (f == null)
                {
                    if ((data == null) || (data == DBNull.Value) ||
                        ((data as string) == string.Empty))
                    {
                        return string.Empty;
                    }
                    return "Value can't be formatted.";
                }
                return f.ToString(null, NumberFormatInfo.CurrentInfo);
            }
            else
            {
                return base.GetTextValue(node);
            }
        }
        [DefaultValue(100)]
        public object MaxValue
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
        [DefaultValue(0)]
        public object MinValue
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

        public TypeCode NumberType
        {
            get
            {
                return numberType;
            }
            set
            {
                if (numberType != value)
                {
                    // Only numeric type codes, plus DateTime, pass this check; the other
                    // non-numeric codes are rejected before the field changes.
                    switch (value)
                    {
                        case TypeCode.Empty:
                        case TypeCode.Boolean:
                        case TypeCode.Char:
                        case TypeCode.DBNull:
                        case TypeCode.Object:
                        case TypeCode.String:
                            throw new ArgumentException(
                                "Empty, Boolean, Char, DBNull, Object, String CodeTypes not allowed");
                    }
                    numberType = value;
                    OnChanged(InvalidationMode.Invalidate |
                        InvalidationMode.Recalculate, false);
                }
            }
        }


        public override void IncrementValue(object sender,
            NodeBase node, IServiceProvider provider)
        {
            object data = GetValue(node);
            // An empty cell starts from MinValue; any other value is converted to NumberType
            // first.
            bool resetValue = (data == null) || (data == DBNull.Value) ||
                ((data as string) == string.Empty);

            object value = resetValue ? MinValue :
                Convert.ChangeType(data, numberType);

            IEditSelectionService s =
                provider.GetService(typeof(IEditSelectionService)) as IEditSelectionService;
            
            decimal step = 1;

            Selection sel = Selection.Empty;

            if (s != null)
            {
                sel = s.GetSelection();

                // The step is one unit of the digit just left of the caret when the caret is past
                // the decimal separator. With text "12.345" and the caret at 5, the separator is
                // at 2, giving 5 - 2 - 1 = 2 digits and a step of 0.01. A caret right after the
                // separator gives 0 digits and a step of 1.
                string decSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
                int decPos = sel.Text.IndexOf(decSeparator);
                if (decPos != -1 && sel.Start > decPos)
                {

                    int decDigits = sel.Start - decPos - 1;

                    step = (decimal)(1.0 / Math.Pow(10.0, decDigits));
                }

                // The comparison with Equals needs both sides boxed as the same type, which is why
                // MaxValue is converted to NumberType first; reaching it wraps to MinValue.
                if (resetValue || value.Equals(Convert.ChangeType(maxValue, numberType)))
                {
                    value = minValue;
                }
                else
                {
                    object newval = IncrementNumberBy(value, step);
                    // A result whose magnitude is below the step is snapped to zero, so stepping
                    // -0.05 by 0.1 gives 0 rather than 0.05, and floating-point residue near zero
                    // disappears.
                    if (newval is IComparable &&
                        Math.Abs(Convert.ToDouble(newval)) < (double)step)
                    {
                        // zero-hit detection
                        value = 0;
                    }
                    else
                    {
                        value = newval;
                    }
                }

                // Stored through SetValue so the value is converted to NumberType. The text is
                // then rebuilt with the display format, and the old selection is reapplied so
                // repeated steps keep the caret on the same digit.
                SetValue(node, value);

                string text;
                if (FormatString != string.Empty && FormatString != null)
                {
                    if (value is IFormattable)
                    {
                        text = (value as IFormattable).ToString(FormatString, NumberFormatInfo.CurrentInfo);
                    }
                    else
                    {
                        text = value.ToString();
                    }
                }
                else
                {
                    text = value.ToString();
                }
                s.Select(text, sel.Start, sel.Length);
            }
        }

        public override void DecrementValue(object sender, NodeBase node,
            IServiceProvider provider)
        {
            // Mirror of IncrementValue: an empty cell starts from MaxValue, a value at MinValue
            // wraps to MaxValue, and otherwise the value drops by the step chosen from the caret.
            object data = GetValue(node);
            bool resetValue = (data == null) || (data == DBNull.Value) ||
                ((data as string) == string.Empty);
            
            object value = resetValue ? MaxValue :
                Convert.ChangeType(data, numberType);

            IEditSelectionService s =
                provider.GetService(typeof(IEditSelectionService)) as IEditSelectionService;
            
            decimal step = 1;

            Selection sel = Selection.Empty;

            if (s != null)
            {
                sel = s.GetSelection();

                string decSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
                int decPos = sel.Text.IndexOf(decSeparator);
                if (decPos != -1 && sel.Start > decPos)
                {

                    int decDigits = sel.Start - decPos - 1;

                    step = (decimal)(1.0 / Math.Pow(10.0, decDigits));
                }

                if (resetValue || value.Equals(Convert.ChangeType(minValue, numberType)))
                {
                    value = maxValue;
                }
                else
                {
                    object newval = DecrementNumberBy(value, step);
                    if (newval is IComparable &&
                        Math.Abs(Convert.ToDouble(newval)) < (double)step)
                    {
                        // zero-hit detection
                        value = 0;
                    }
                    else
                    {
                        value = newval;
                    }
                }

                SetValue(node, value);

                string text;
                if (FormatString != string.Empty && FormatString != null)
                {
                    if (value is IFormattable)
                    {
                        text = (value as IFormattable).ToString(FormatString, NumberFormatInfo.CurrentInfo);
                    }
                    else
                    {
                        text = value.ToString();
                    }
                }
                else
                {
                    text = value.ToString();
                }
                s.Select(text, sel.Start, sel.Length);
            }
        }

        private object IncrementNumberBy(object data, decimal step)
        {
            // An empty value starts from MinValue, and numberType selects the arithmetic; any
            // other type code yields null.
            bool resetValue = (data == null) || (data == DBNull.Value) ||
                ((data as string) == string.Empty);
            if (resetValue)
            {
                data = minValue;
            }

            switch (numberType)
            {

                case TypeCode.Byte:
                    // Integral types add in decimal and cast back, so a fractional step is
                    // truncated: 5 + 0.01 gives 5. A result outside the type's range throws
                    // OverflowException, since decimal-to-integer casts are always checked.
                    return (byte)(Convert.ToByte(data) + step);

                case TypeCode.SByte:
                    return (sbyte)(Convert.ToSByte(data) + step);

                case TypeCode.Decimal:
                    return Convert.ToDecimal(data) + step;

                case TypeCode.Double:
                    return (Convert.ToDouble(data) + (double)step);

                case TypeCode.Int16:
                    return (short)(Convert.ToInt16(data) + step);

                case TypeCode.UInt16:
                    return (ushort)(Convert.ToUInt16(data) + step);

                case TypeCode.Int32:
                    return (int)(Convert.ToInt32(data) + step);

                case TypeCode.UInt32:
                    return (uint)(Convert.ToUInt32(data) + step);

                case TypeCode.Int64:
                    return (long)(Convert.ToInt64(data) + step);

                case TypeCode.UInt64:
                    return (ulong)(Convert.ToUInt64(data) + step);

                case TypeCode.Single:
                    return (Convert.ToSingle(data) + (float)step);
                        
                default:
                    return null;
            }
        }
        private object DecrementNumberBy(object data, decimal step)
        {
            // Same rules as IncrementNumberBy with subtraction, starting from MaxValue when empty;
            // for example a Byte value of 0 minus 1 throws OverflowException.
            bool resetValue = (data == null) || (data == DBNull.Value) ||
                ((data as string) == string.Empty);
            if (resetValue)
            {
                data = maxValue;
            }

            switch (numberType)
            {

                case TypeCode.Byte:
                    return (byte)(Convert.ToByte(data) - step);

                case TypeCode.SByte:
                    return (sbyte)(Convert.ToSByte(data) - step);

                case TypeCode.Decimal:
                    return Convert.ToDecimal(data) - step;

                case TypeCode.Double:
                    return Convert.ToDouble(data) - (double)step;

                case TypeCode.Int16:
                    return (short)(Convert.ToInt16(data) - step);

                case TypeCode.UInt16:
                    return (ushort)(Convert.ToUInt16(data) - step);

                case TypeCode.Int32:
                    return (int)(Convert.ToInt32(data) - step);

                case TypeCode.UInt32:
                    return (uint)(Convert.ToUInt32(data) - step);

                case TypeCode.Int64:
                    return (long)(Convert.ToInt64(data) - step);

                case TypeCode.UInt64:
                    return (ulong)(Convert.ToUInt64(data) - step);

                case TypeCode.Single:
                    return Convert.ToSingle(data) - (float)step;

                default:
                    return null;
            }
        }
    }

}
