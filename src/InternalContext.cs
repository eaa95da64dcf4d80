/*
 * Wraps a column, a property descriptor and an object so that type converters and editors see one
 * cell's context; the container and services come from the column, and change notifications are
 * accepted without any effect.
 */
using System;
using System.ComponentModel;

namespace JalveVex.Windows.Forms.Grids
{
    /// <summary>
    /// The context that a column hands to type converters and UI editors for one of its cells.
    /// </summary>
    internal class InternalContext : ITypeDescriptorContext
    {
        private readonly Column column;
        private readonly PropertyDescriptor propertyDescriptor;
        private readonly object instance;

        public InternalContext(Column column, PropertyDescriptor propertyDescriptor, object instance)
        {
            this.column = column;
            this.propertyDescriptor = propertyDescriptor;
            this.instance = instance;
        }

        public IContainer Container
        {
            get { return column.Container; }
        }

        public object Instance
        {
            get { return instance; }
        }

        public PropertyDescriptor PropertyDescriptor
        {
            get { return propertyDescriptor; }
        }

        /// <summary>
        /// Always returns true, so no change is ever vetoed here.
        /// </summary>
        public bool OnComponentChanging()
        {
            return true;
        }

        public void OnComponentChanged()
        {
        }

        /// <summary>
        /// Returns null when the column has no site, so callers must handle a missing service.
        /// </summary>
        public object GetService(Type serviceType)
        {
            return column.Site == null ? null : column.Site.GetService(serviceType);
        }
    }
}
