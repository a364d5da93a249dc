using System;
using System.ComponentModel;

namespace torneTec.VariablesManagementLibrary
{
    /// <summary>
    /// A custom property descriptor for the VariableDescription and the PropertyGrid.
    /// </summary>
    public partial class VariableDescriptionPropertyDescriptor : PropertyDescriptor
    {
        private object metaInfo;
        private string metaInformationName;
        /// <summary>
        /// GetValue, SetValue and IsReadOnly need metaInfo to be a MetaInformationItem. Any other
        /// object, or null, leaves this field null.
        /// </summary>
        private MetaInformationItem metaInformation;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="VariableDescriptionPropertyDescriptor"/> class.
        /// </summary>
        /// <param name="member">A descriptor for a member of the metaInfo object.</param>
        /// <param name="metaInfo">Back reference to the metainfo object.</param>
        public VariableDescriptionPropertyDescriptor(MemberDescriptor member, object metaInfo)
            : base(member)
        {
            this.metaInfo = metaInfo;
            this.metaInformation = metaInfo as MetaInformationItem;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VariableDescriptionPropertyDescriptor"/> class.
        /// </summary>
        /// <param name="member">A descriptor for a member of the metaInfo object.</param>
        /// <param name="attributes">An array of type attribute that contains the attributes to add to the descriptor.</param>
        /// <param name="metaInfo">Back reference to the metainfo object.</param>
        public VariableDescriptionPropertyDescriptor(MemberDescriptor member, Attribute[] attributes, object metaInfo)
            : base(member, attributes)
        {
            this.metaInfo = metaInfo;
            this.metaInformation = metaInfo as MetaInformationItem;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VariableDescriptionPropertyDescriptor"/> class.
        /// </summary>
        /// <param name="name">The name of the meta information property.</param>
        /// <param name="attributes">An array of type attribute that contains the attributes to add to the descriptor.</param>
        /// <param name="metaInfo">Back reference to the metainfo object.</param>
        public VariableDescriptionPropertyDescriptor(string name, Attribute[] attributes, object metaInfo)
            : base(name, attributes)
        {
            this.metaInfo = metaInfo;
            this.metaInformation = metaInfo as MetaInformationItem;
            // Only the name-based constructor records the name. The member-based constructors
            // leave it null.
            this.metaInformationName = name;
        }

        #endregion Constructors

        #region PropertyDescriptor members

        /// <summary>
        /// Indicates whether resetting the metaInfo on this property is a valid operation, and changes the value of the component.
        /// </summary>
        /// <param name="component">The component to test for reset capability.</param>
        /// <returns>Always false.</returns>
        public override bool CanResetValue(object component)
        {
            // Resetting is never offered, so ResetValue below is never expected to change
            // anything.
            return false;
        }

        /// <summary>
        /// Gets the current value of the (metaInfo)property.
        /// </summary>
        /// <param name="component">Not used. Can be null.</param>
        /// <returns>The current value of the property.</returns>
        public override object GetValue(object component)
        {
            // The component argument is ignored. The value always comes from the item captured at
            // construction, so one descriptor serves exactly one item.
            return metaInformation.Value;
        }

        /// <summary>
        /// Indicates whether this property is read-only.
        /// </summary>
        /// <value></value>
        /// <returns>True if the property is read-only; otherwise, false.</returns>
        public override bool IsReadOnly
        {
            // Read-only state is decided per item, so descriptors for different items in the same
            // grid can differ.
            get { return metaInformation.IsReadOnly; }
        }

        /// <summary>
        /// Gets the type of the property.
        /// </summary>
        /// <value></value>
        /// <returns>Always string."</returns>
        public override Type PropertyType
        {
            // This is always string, so the grid edits the value as text and SetValue stores text.
            get { return typeof(string); }
        }

        /// <summary>
        /// Resets the value for this property.
        /// </summary>
        /// <param name="component"></param>
        public override void ResetValue(object component)
        {
            //nothing to do
        }

        /// <summary>
        /// Sets the value of the (metaInfo)component to a different value.
        /// </summary>
        /// <param name="component">Not used. Can be null.</param>
        /// <param name="value">The new value.</param>
        public override void SetValue(object component, object value)
        {
            // The value must not be null. Whatever object the grid passes is stored as its
            // ToString text, so 5 becomes "5".
            metaInformation.Value = value.ToString();            
        }

        /// <summary>
        /// Indicates whether value of this property needs to be persisted.
        /// </summary>
        /// <param name="component"></param>
        /// <returns>Always false.</returns>
        public override bool ShouldSerializeValue(object component)
        {
            // Returning false means designer serializers never persist this value. It lives only
            // in the meta information item.
            return false;
        }

        #endregion
    }
}
