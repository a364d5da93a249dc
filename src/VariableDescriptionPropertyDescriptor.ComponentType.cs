using System;
using System.ComponentModel;

namespace torneTec.VariablesManagementLibrary
{
    public partial class VariableDescriptionPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// Gets the type of the component that holds the meta information property.
        /// </summary>
        public override Type ComponentType
        {
            // The descriptor always reports this type, whatever object is passed to GetValue or
            // SetValue.
            get { return typeof(VariableDescriptionProperties); }
        }
    }
}
