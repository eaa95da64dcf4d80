/*
 * Shows string values in the grid as a run of mask characters while still letting the editor work
 * on the real text. GetValue replaces every non-empty string with PasswordChar repeated to the
 * same length. GetEditValue raises the internalGet flag around GetTextValue so the editor gets the
 * unmasked value, and OnEditorSetup makes the TextBox mask it on screen. Setting PasswordChar to
 * char.MinValue turns masking off.
 */
using JalveVex.Windows.Forms.Grids;
using JalveVex.Windows.Forms.Data;
using System.ComponentModel;
using System.Windows.Forms;

namespace JalveVex.Windows.Forms.Grids
{
    public class PasswordColumn : Column
    {
        private char passwordChar = '●';

        public PasswordColumn()
            : base()
        {
        }

        public PasswordColumn(string name)
            : base(name)
        {
        }

        public PasswordColumn(string name, string fieldName)
            : base(name, fieldName)
        {
        }

        [Localizable(true)]
        [DefaultValue('●')]
        public char PasswordChar
        {
            get
            {
                return passwordChar;
            }
            set
            {
                if (passwordChar != value)
                {
                    passwordChar = value;
                    OnChanged(InvalidationMode.Invalidate |
                        InvalidationMode.Recalculate, false);
                }
            }
        }

        /// <summary>
        /// True only while GetEditValue runs; the finally block resets it even if GetTextValue
        /// throws.
        /// </summary>
        private bool internalGet;
        public override string GetEditValue(NodeBase node)
        {
            internalGet = true;
            try
            {
                return GetTextValue(node);
            }
            finally
            {
                internalGet = false;
            }
        }
        public override object GetValue(NodeBase node)
        {
            object value = base.GetValue(node);
            // Masking keeps the length, so "secret" is shown as six mask characters; non-string
            // values and empty strings pass through unchanged.
            if (!internalGet && value != null && value is string)
            {
                string realValue = value as string;
                if (realValue.Length > 0 && passwordChar != char.MinValue)
                {
                    value = new string(passwordChar, realValue.Length);
                }
            }
            return value;
        }
        protected override void OnEditorSetup(TextBox editor)
        {
            base.OnEditorSetup(editor);
            if (passwordChar != char.MinValue)
            {
                editor.PasswordChar = passwordChar;
            }
        }

    }

}
