using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;

namespace torneTec.VariablesManagementLibrary
{

	/// <summary>
	/// This class is responsible for displaying the Open File Dialog for Internal.vdf in the property grid of the variables management properties.
	/// </summary>
	public class CustomFileNameEditor : UITypeEditor
	{
		/// <summary>
		/// EditValue overwrites this with a filter built from the edited value's extension.
		/// </summary>
		private string customFilter = "Variable Description Files (*.*)|*.*";

        /// <summary>
	    /// Custom file name editor for variable description component.
	    /// </summary>
		public CustomFileNameEditor() {}
		
        /// <summary>
	    /// This attribute service is used to get the filter value.
	    /// </summary>
		[System.ComponentModel.DefaultValue("Variable Description Files(*.*)|*.*")]
		public string CustomFilter
		{
			get
			{
				return this.customFilter;
			}
			set
			{
				this.customFilter = value;
			}
		}
		
        /// <summary>
	    /// This method gets the edit style.
	    /// </summary>
	    /// <param name="context">  Context containing the type descriptor.</param>
	    /// <returns>   The edit style.</returns>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// Modal makes the property grid show an ellipsis button that opens the dialog from
			// EditValue.
			return UITypeEditorEditStyle.Modal;
		}
		
        /// <summary>
	    /// This method is used to edit value and open the Microsoft Open File Dialog window.
	    /// </summary>
	    /// <param name="context">  Context containing the type descriptor.</param>
	    /// <param name="provider"> Context containing the service provider.</param>
	    /// <param name="value">    The VDF file name and path.</param>
	    /// <returns>   Value.</returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // save the value unchanged as a default value 
            object rval = value;

            // A non-string value throws InvalidCastException. A null value or a name with no
            // extension gives an empty extension, so the filter becomes "(*)|*". For
            // "Internal.vdf", VDFext is ".vdf".
            string VDFext = Path.GetExtension((string)value);

            // For ".vdf" this yields "Variable Description Files (*.vdf)|*.vdf", which limits the
            // dialog to files of the same extension.
            this.customFilter = "Variable Description Files (*" + VDFext + ")|*" + VDFext;

            // open the Microsoft open filename dialog for change value
            using (System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog())
            {
                ofd.Filter = CustomFilter;
                // Cancelling keeps rval as the incoming value, so the property stays unchanged.
                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    rval = ofd.FileName;
                }
            }

            return rval;   // return the changed value
        }
	}

}
