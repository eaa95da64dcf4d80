/*
 * Turns a grid column into a property editor. Each node's own cell value is expected to be a
 * PropertyDescriptor, and the column shows, converts and writes that property's value on the
 * object held in EditObject rather than the descriptor itself. Every override first reads the base
 * value and casts it; when the cast yields null, the override falls back to the base column, so
 * ordinary nodes still behave as before.
 */
using System;
using JalveVex.Windows.Forms.Grids;
using JalveVex.Windows.Forms.Data;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using JalveVex.Windows.Forms.Design;
using System.Drawing;
using System.Reflection;


namespace JalveVex.Windows.Forms.Grids
{
    public class PropertyEditColumn : DynamicallyAutoDetectDataTypeColumn
    {
        public PropertyEditColumn() : base()
        {
        }

        public PropertyEditColumn(string name) : base(name)
        {
        }

        public PropertyEditColumn(string name, string fieldName) : base(name, fieldName)
        {
        }

        protected override UITypeEditor OnGetUIEditor(NodeBase node)
        {
            // Editor lookup by descriptor happens only when a FlyGrid service is available;
            // otherwise the base editor is used.
            FlyGrid grid = GetService(typeof(FlyGrid)) as FlyGrid;
            if (grid != null)
            {
                UITypeEditor ed = null;
                PropertyDescriptor pd = base.GetValue(node) as PropertyDescriptor;
                if (pd != null)
                {
                    ed = pd.GetEditor(typeof(UITypeEditor))
                        as UITypeEditor;
                    if (ed == null)
                    {
                        // With no editor from the descriptor, only enums marked with
                        // FlagsAttribute get a dedicated editor; plain enums and other types fall
                        // through to the base editor.
                        if (pd.PropertyType.IsEnum)
                        {
                            object[] attr = pd.PropertyType.GetCustomAttributes(
                                typeof(FlagsAttribute), false);
                            if (attr != null && attr.Length > 0)
                            {
                                return new FlagsEnumEditor();
                            }
                        }
                    }
                    else if (pd.PropertyType == typeof(Image))
                    {
                        ed = new ImageColumn.DesignImageEditor();
                    }

                    if (ed != null)
                    {
                        return ed;
                    }
                }
            }
            return base.OnGetUIEditor(node);
        }

        private object editObject;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object EditObject
        {
            get
            {
                return editObject;
            }
            set
            {
                // Object inequality here compares references, so assigning an equal but distinct
                // object still triggers a full invalidate and recalculate.
                if (editObject != value)
                {
                    editObject = value;
                    OnChanged(InvalidationMode.Invalidate |
                        InvalidationMode.Recalculate, false);
                }
            }
        }

        public override void SetValue(NodeBase node, object value)
        {
            // The base value identifies the property, while the written value goes to EditObject,
            // so the node's descriptor is never overwritten.
            PropertyDescriptor pd = base.GetValue(node) as PropertyDescriptor;
            if (pd != null)
            {
                // A converter attached to the descriptor wins, and the type's default converter is
                // used only when none is attached.
                TypeConverter tc = pd.Converter == null ?
                    TypeDescriptor.GetConverter(pd.PropertyType) : pd.Converter;
                // Null and values already of the property type are written unchanged. Anything
                // else, such as the text "12" for an int property, is converted with the invariant
                // culture to 12.
                if (value != null && !pd.PropertyType.IsInstanceOfType(value))
                {
                    value = tc.ConvertFrom(
                        GetContext(node), CultureInfo.InvariantCulture, value);
                }

                pd.SetValue(EditObject, value);
            }
            else
            {
                base.SetValue(node, value);
            }
        }
        protected override ITypeDescriptorContext GetContext(NodeBase node)
        {
            PropertyDescriptor pd = base.GetValue(node) as PropertyDescriptor;
            if (pd != null)
            {
                // The context carries the column, descriptor and current edit object, so
                // converters and editors can see which property they serve.
                return new InternalContext(this, pd, editObject);
            }
            else
            {
                return base.GetContext(node);
            }
        }

        public override object GetValue(NodeBase node)
        {
            PropertyDescriptor pd = base.GetValue(node) as PropertyDescriptor;

            if (pd == null)
            {
                return base.GetValue(node);
            }
            // The node's value is read live from EditObject on each call, not cached.
            return pd.GetValue(editObject);
        }

        public override Type OnGetDataType(NodeBase node)
        {
            PropertyDescriptor pd = base.GetValue(node) as PropertyDescriptor;

            if (pd == null)
            {
                return base.OnGetDataType(node);
            }
            // The data type comes from the property, so type-driven features follow the edited
            // property rather than the descriptor class.
            return pd.PropertyType;
        }
        public override string GetTextValue(NodeBase node)
        {
            PropertyDescriptor pd = base.GetValue(node) as PropertyDescriptor;
            if (pd != null)
            {
                TypeConverter tc = pd.Converter == null ?
                    TypeDescriptor.GetConverter(pd.PropertyType) : pd.Converter;
                if (tc.CanConvertTo(typeof(string)))
                {
                    // Text uses the invariant culture, matching the culture SetValue uses to
                    // convert it back.
                    return tc.ConvertToString(GetContext(node), CultureInfo.InvariantCulture,
                        pd.GetValue(EditObject));
                }
                // A converter that cannot produce a string leaves the cell text empty rather than
                // falling back to the base text.
                return string.Empty;
            }
            return base.GetTextValue(node);
        }

    }

}
