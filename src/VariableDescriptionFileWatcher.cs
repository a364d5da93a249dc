using System.IO;
using System.Windows.Threading;
using torneTec.Common.BasicVarDesc;

namespace torneTec.VariablesManagementLibrary
{
    /// <summary>
    /// Handles the change of a watched variable description file.
    /// </summary>
    /// <param name="changedFileFullPath">The full path of the changed file.</param>
    /// <param name="sender">The watcher of the file.</param>
    public delegate void VariableDescriptionFileChangedEventHandler(string changedFileFullPath, VariableDescriptionFileWatcher sender);

    /// <summary>
    /// Watches one variable description file for all variable descriptions made from it.
    /// </summary>
    public class VariableDescriptionFileWatcher
    {
        #region Variables
        private readonly FileSystemWatcher fileSystemWatcher;
        private readonly VariableDescriptions variableDescriptions = new VariableDescriptionsClass();
        private Dispatcher dispatcher;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="fileFullPath">The full path of the watched file.</param>
        public VariableDescriptionFileWatcher(string fileFullPath)
        {
            FileFullPath = fileFullPath;
            // Watches only this file name within its directory. FileSystemWatcher throws if the
            // directory does not exist, and no events are raised until Start.
            fileSystemWatcher = new FileSystemWatcher(Path.GetDirectoryName(fileFullPath), Path.GetFileName(fileFullPath));
            // Only write-time and size changes count. A single save can raise Changed more than
            // once, so handlers should tolerate repeats.
            fileSystemWatcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size;
            fileSystemWatcher.Changed += FileSystemWatcherChanged;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The event raised on the thread that started the watcher when the file has changed.
        /// </summary>
        public event VariableDescriptionFileChangedEventHandler OnFileChanged;

        /// <summary>
        /// The full path of the watched file.
        /// </summary>
        public string FileFullPath { get; private set; }

        /// <summary>
        /// The variable descriptions made from the watched file.
        /// </summary>
        public VariableDescriptions VariableDescriptions
        {
            get { return variableDescriptions; }
        }
        #endregion

        #region Main Functions
        /// <summary>
        /// Starts watching the file.
        /// </summary>
        public void Start()
        {
            // Start must run on the thread that should receive OnFileChanged, and that thread
            // needs a running dispatcher for the queued calls to execute. Calling Start again
            // recaptures the current thread's dispatcher.
            dispatcher = Dispatcher.CurrentDispatcher;
            fileSystemWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Stops watching the file.
        /// </summary>
        public void Stop()
        {
            // Calls queued to the dispatcher before Stop can still raise OnFileChanged.
            fileSystemWatcher.EnableRaisingEvents = false;
        }

        private void FileSystemWatcherChanged(object sender, FileSystemEventArgs e)
        {
            // Changed fires on a thread pool thread. BeginInvoke moves the handler call to the
            // captured dispatcher without blocking the watcher, and the subscriber check happens
            // at that later point.
            dispatcher.BeginInvoke((System.Action)(() =>
            {
                if (OnFileChanged != null)
                {
                    OnFileChanged(e.FullPath, this);
                }
            }));
        }
        #endregion
    }
}
