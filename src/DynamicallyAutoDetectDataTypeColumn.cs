using System;
using JalveVex.Windows.Forms.Data;

namespace JalveVex.Windows.Forms.Grids
{
    /// <summary>
    /// A column whose data type is the type of each node's value, so that each cell gets the UI editor of its value.
    /// </summary>
    public class DynamicallyAutoDetectDataTypeColumn : Column
    {
        ///<summary>
        ///Class constructor.
        ///</summary>
        public DynamicallyAutoDetectDataTypeColumn()
        {
        }
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="name">Name part.</param>
        public DynamicallyAutoDetectDataTypeColumn(string name)
            : base(name)
        {
        }
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="name">Name part.</param>
        /// <param name="fieldName">FieldName (the name of valuetable Column) property.</param>
        public DynamicallyAutoDetectDataTypeColumn(string name, string fieldName)
            : base(name, fieldName)
        {
        }

        public override Type OnGetDataType(NodeBase node)
        {
            object value = GetValue(node);
            return value != null ? value.GetType() : base.OnGetDataType(node);
        }
    }
}
