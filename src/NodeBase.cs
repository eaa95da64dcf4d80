using System.Collections.Generic;

namespace JalveVex.Windows.Forms.Data
{
    /// <summary>
    /// A row of a FlyGrid: holds the values that the columns read and write under their field names.
    /// </summary>
    public class NodeBase
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private bool readOnly;

        /// <summary>
        /// Gets or sets the value stored under a field name; null where none is stored.
        /// </summary>
        /// <param name="fieldName">FieldName of a column.</param>
        public object this[string fieldName]
        {
            get
            {
                object value;
                values.TryGetValue(fieldName, out value);
                return value;
            }
            set
            {
                values[fieldName] = value;
            }
        }

        /// <summary>
        /// Specifies whether the values of this node can't be changed in the grid.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                readOnly = value;
            }
        }
    }
}
