using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace torneTec.VariablesManagementLibrary
{
    /// <summary>
    /// property page control for variable management library. 
    /// </summary>
    public partial class VariablesPropertyPage : UserControl
    {
        /// <summary>
        /// constructor
        /// </summary>
        public VariablesPropertyPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// handle value changes.
        /// </summary>
        /// <param name="sender">sender of event</param>
        /// <param name="e">event args</param>
        private void OnValueChanged(object sender, RoutedEventArgs e)
        {
            // DataContext may be unset or of another type, and then the change is dropped.
            VariablesManagementProperties properties = DataContext as VariablesManagementProperties;
            if (properties != null)
            {
                properties.FireValueChanged(sender, e);
            }
        }

        /// <summary>
        /// handle click on import option file button.
        /// </summary>
        /// <param name="sender">sender of event</param>
        /// <param name="e">event args</param>
        private void buttonImportOptionsClick(object sender, RoutedEventArgs e)
        {
            VariablesManagementProperties properties = DataContext as VariablesManagementProperties;
            if (properties != null)
            {
                // Passes the handle of the Win32 window that hosts this control to the import
                // handler.
                HwndSource hwndSource = (HwndSource)PresentationSource.FromVisual(this);
                properties.OnButtonImportConverterOptions(hwndSource.Handle);
            }
        }
    }
}
