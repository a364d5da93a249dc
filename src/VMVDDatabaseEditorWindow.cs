/*
 * Hosts the variable description database editor inside a control bar tab of the main window.
 * Configure must run first to create the tab and remember its client area. Show(true) builds a new
 * editor host there and registers this object as the tab's observer. Show(false) detaches, shuts
 * the editor down and drops every reference, so Configure is needed again before the next
 * Show(true). While registered, TabStateChanged shows or hides the editor as the tab is activated
 * or deactivated.
 */
using torneTec.Common.VDDatabaseEditor;
using torneTec.XDeskFrameLib2;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace torneTec.VariablesManagementLibrary
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class VMVDDatabaseEditorWindow : IVMVDDatabaseEditorWindow, IXFControlbarTabEvents
    {
        private torneTec.Common.VDDatabaseEditor.DatabaseEditorControlHost databaseEditor;
        private Control databaseEditorControlWrapper;
        private IXFMainWindow mainWindow;
        private IXFControlbarTab controlbarTab;
        private IXFControlbars controlbars;
        /// <summary>
        /// Cookie from AttachTabIdObserver, needed to detach; reset to 0 after detaching.
        /// </summary>
        private int observerCookie;

        public VMVDDatabaseEditorWindow()
        {
        }

        /// <summary>
        /// Takes the main window, its control bars, a control bar tab for the editor and the wrapper control in the tab.
        /// </summary>
        /// <param name="mainWindow">The main window of the application.</param>
        public void Configure(IXFMainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
            this.controlbars = mainWindow.Controlbars;
            this.controlbarTab = this.controlbars.AddTab("Variable Description Database");
            this.databaseEditorControlWrapper = this.controlbarTab.ClientArea;
        }

        public void Show(bool visible)
        {
            if (visible)
            {
                // A new host is created on each Show(true), parented to the tab's client area and
                // filling it.
                this.databaseEditor = new DatabaseEditorControlHost();
                this.databaseEditor.Parent = databaseEditorControlWrapper;
                this.databaseEditor.Dock = DockStyle.Fill;
                this.databaseEditor.ShowDatabaseEditor();

                if ((this.controlbarTab != null) && (this.controlbars != null))
                {
                    this.observerCookie = this.controlbars.AttachTabIdObserver(this.controlbarTab.Id, this);
                }
            }
            else
            {
                if ((this.controlbarTab != null) && (this.controlbars != null))
                {
                    // Detaching comes before shutdown, so tab state callbacks stop before the
                    // editor is torn down.
                    this.controlbars.DetachTabIdObserver(this.observerCookie);
                    this.observerCookie = 0;
                }

                this.databaseEditor.HideDatabaseEditor();
                this.databaseEditor.Shutdown();
                this.databaseEditor = null;
                this.databaseEditorControlWrapper = null;
                this.mainWindow = null;
                this.controlbarTab = null;
                this.controlbars = null;
            }
        }

        public void TabStateChanged(IXFControlbarTab tab, EXFControlbarTabStateChange state)
        {
            // Other state changes are ignored.
            switch (state)
            {
                case EXFControlbarTabStateChange.xfCTSCActivated:
                    this.databaseEditor.ShowDatabaseEditor();
                    break;
                case EXFControlbarTabStateChange.xfCTSCDeactivated:
                    this.databaseEditor.HideDatabaseEditor();
                    break;
            }
        }
    }
}
