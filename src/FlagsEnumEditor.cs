/*
 * Lets a user edit a flags enum value in a drop-down check list, then turns the checked items back
 * into a value. EditValue lists every nonzero member, pre-checked when all its bits are set. It
 * waits for the drop-down to close, then rebuilds the value. ToBits widens every underlying type
 * to a ulong, so the masking below works the same for signed, unsigned and 64-bit enums.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace JalveVex.Windows.Forms.Design
{
    /// <summary>
    /// Edits a [Flags] enum value in a drop-down check list: the checked flags, and the bits that no flag names, make the new value.
    /// </summary>
    public class FlagsEnumEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService service = provider == null ? null :
                provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            // With no editor service no drop-down can be shown, so the value passes through
            // unchanged.
            if (service == null || value == null)
            {
                return value;
            }
            ulong bits = ToBits(value);
            ulong named = 0;
            using (CheckedListBox list = new CheckedListBox())
            {
                list.CheckOnClick = true;
                foreach (object flag in Enum.GetValues(value.GetType()))
                {
                    ulong flagBits = ToBits(flag);
                    // Zero members such as None are skipped, since a zero mask is contained in
                    // every value and would always show checked.
                    if (flagBits != 0)
                    {
                        named |= flagBits;
                        list.Items.Add(flag, (bits & flagBits) == flagBits);
                    }
                }
                list.KeyDown += delegate(object sender, KeyEventArgs e)
                {
                    if (e.KeyCode == Keys.Enter)
                    {
                        service.CloseDropDown();
                    }
                };
                service.DropDownControl(list);
                // Only the bits that no member names survive from the old value. For example,
                // 0b10011 with members 1 and 2 keeps 0b10000, and checking only 2 then gives
                // 0b10010.
                bits &= ~named;
                foreach (object flag in list.CheckedItems)
                {
                    bits |= ToBits(flag);
                }
            }
            return Enum.ToObject(value.GetType(), bits);
        }

        /// <summary>
        /// The value's bits; a signed underlying type keeps its top bit.
        /// </summary>
        private static ulong ToBits(object value)
        {
            // Signed values are sign-extended: int.MinValue becomes a ulong with its top 33 bits
            // set.
            return Enum.GetUnderlyingType(value.GetType()) == typeof(ulong) ?
                Convert.ToUInt64(value) : unchecked((ulong)Convert.ToInt64(value));
        }
    }
}
