using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace JalveVex.Windows.Forms.Design
{
    /// <summary>
    /// Edits a [Flags] enum value in a drop-down check list: the checked flags make the new value.
    /// </summary>
    public class FlagsEnumEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService service = provider == null ? null :
                provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (service == null || value == null)
            {
                return value;
            }
            ulong bits = Convert.ToUInt64(value);
            using (CheckedListBox list = new CheckedListBox())
            {
                list.CheckOnClick = true;
                foreach (object flag in Enum.GetValues(value.GetType()))
                {
                    ulong flagBits = Convert.ToUInt64(flag);
                    if (flagBits != 0)
                    {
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
                bits = 0;
                foreach (object flag in list.CheckedItems)
                {
                    bits |= Convert.ToUInt64(flag);
                }
            }
            return Enum.ToObject(value.GetType(), bits);
        }
    }
}
