// Stand-in for the host program (ControlDesk): its main window, a WinForms form with control
// bars whose tabs tell the observers attached to them when they are activated or deactivated,
// until the observers detach.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using torneTec.XDeskFrameLib2;

namespace torneTec.ControlDeskHost
{
    public class MainWindow : Form, IXFMainWindow, IXFControlbars
    {
        private readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly List<ControlbarTab> controlbarTabs = new List<ControlbarTab>();
        private readonly Dictionary<int, KeyValuePair<int, IXFControlbarTabEvents>> observers = new Dictionary<int, KeyValuePair<int, IXFControlbarTabEvents>>();
        private ControlbarTab activeTab;
        private int nextCookie = 1;

        public MainWindow()
        {
            Controls.Add(tabs);
            AddTab("Navigator");
            tabs.SelectedIndexChanged += (sender, e) => Activate(controlbarTabs[tabs.SelectedIndex]);
            activeTab = controlbarTabs[0];
        }

        public IXFControlbars Controlbars
        {
            get { return this; }
        }

        public IList<ControlbarTab> Tabs
        {
            get { return controlbarTabs; }
        }

        public IXFControlbarTab AddTab(string caption)
        {
            ControlbarTab tab = new ControlbarTab(controlbarTabs.Count + 1, new TabPage(caption));
            controlbarTabs.Add(tab);
            tabs.TabPages.Add(tab.Page);
            return tab;
        }

        public int AttachTabIdObserver(int tabId, IXFControlbarTabEvents observer)
        {
            observers.Add(nextCookie, new KeyValuePair<int, IXFControlbarTabEvents>(tabId, observer));
            return nextCookie++;
        }

        public void DetachTabIdObserver(int cookie)
        {
            observers.Remove(cookie);
        }

        /// <summary>Selects a tab, as the user does.</summary>
        public void SelectTab(IXFControlbarTab tab)
        {
            tabs.SelectedIndex = controlbarTabs.IndexOf((ControlbarTab)tab);
        }

        private void Activate(ControlbarTab tab)
        {
            Notify(activeTab, EXFControlbarTabStateChange.xfCTSCDeactivated);
            activeTab = tab;
            Notify(activeTab, EXFControlbarTabStateChange.xfCTSCActivated);
        }

        private void Notify(ControlbarTab tab, EXFControlbarTabStateChange state)
        {
            foreach (KeyValuePair<int, IXFControlbarTabEvents> observer in observers.Values.ToList())
            {
                if (tab != null && observer.Key == tab.Id)
                {
                    observer.Value.TabStateChanged(tab, state);
                }
            }
        }
    }

    public class ControlbarTab : IXFControlbarTab
    {
        public ControlbarTab(int id, TabPage page)
        {
            Id = id;
            Page = page;
        }

        public int Id { get; private set; }

        public TabPage Page { get; private set; }

        public Control ClientArea
        {
            get { return Page; }
        }
    }
}
