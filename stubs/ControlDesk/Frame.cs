// Stand-in for the host program (ControlDesk): the main window with control bars and tabs
// (torneTec.XDeskFrameLib2), the application, and the database editor control
// (torneTec.Common.VDDatabaseEditor) that lists the current database.
using System.Collections.Generic;
using System.Windows.Forms;
using torneTec.Common.BasicVarDesc;

namespace torneTec.XDeskFrameLib2
{
    public enum EXFControlbarTabStateChange
    {
        xfCTSCActivated = 1,
        xfCTSCDeactivated = 2,
    }

    public interface IXFControlbarTab
    {
        int Id { get; }
        Control ClientArea { get; }
    }

    public interface IXFControlbarTabEvents
    {
        void TabStateChanged(IXFControlbarTab tab, EXFControlbarTabStateChange state);
    }

    public interface IXFControlbars
    {
        IXFControlbarTab AddTab(string caption);
        int AttachTabIdObserver(int tabId, IXFControlbarTabEvents observer);
        void DetachTabIdObserver(int cookie);
    }

    public interface IXFMainWindow
    {
        IXFControlbars Controlbars { get; }
    }

    public interface _Components
    {
    }

    public interface _Application3
    {
        _Components Components { get; }
    }

    public interface IXFApplication
    {
    }
}

namespace torneTec.Common.VDDatabaseEditor
{
    /// <summary>
    /// Lists the current database's descriptions and their variables.
    /// </summary>
    public class DatabaseEditorControlHost : UserControl
    {
        private readonly TreeView tree = new TreeView { Dock = DockStyle.Fill };

        public DatabaseEditorControlHost()
        {
            Controls.Add(tree);
        }

        public TreeView Tree
        {
            get { return tree; }
        }

        /// <summary>Whether the editor is shown in its tab.</summary>
        public bool EditorShown { get; private set; }

        public void ShowDatabaseEditor()
        {
            tree.Nodes.Clear();
            foreach (IVDVariableDescription description in new DatabaseManagerClass().CurrentDatabase.VariableDescriptions)
            {
                TreeNode node = tree.Nodes.Add(description.Information.Name);
                foreach (IVDVariable variable in description.Variables)
                {
                    node.Nodes.Add(variable.UniqueName);
                }
            }
            EditorShown = true;
        }

        public void HideDatabaseEditor()
        {
            EditorShown = false;
        }

        public void Shutdown()
        {
            tree.Nodes.Clear();
            Parent = null;
            Dispose();
        }
    }
}
