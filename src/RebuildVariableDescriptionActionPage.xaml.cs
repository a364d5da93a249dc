using System.Windows;

namespace torneTec.VariablesManagementLibrary
{
    public partial class RebuildVariableDescriptionActionPage : Window
    {
        ///<summary>
        /// Constructor
        ///</summary>
        public RebuildVariableDescriptionActionPage()
        {
            // Must stay before the background assignment, which then overrides any background set
            // in the XAML.
            InitializeComponent();

            // Set the background as per UI guidlines.
            this.Background = new System.Windows.Media.SolidColorBrush( SystemColors.ControlColor );
        }
    }
}
