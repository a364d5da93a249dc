// Stand-in for the host program (ControlDesk): its service registry, logging, error services,
// the settings stream interface IDSSerialize, user data, options pages, help and selection-control options.
using System;
using System.Collections;
using System.Collections.Generic;
using torneTec.Common.Types.Serialization;

namespace torneTec.Common.Types.Utilities
{
    /// <summary>
    /// The host's service registry: the host registers its services at its start.
    /// </summary>
    public static class ServiceAccess
    {
        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static void Register<T>(T service) where T : class
        {
            services[typeof(T)] = service;
        }

        public static void Clear()
        {
            services.Clear();
        }

        public static T GetService<T>() where T : class
        {
            object service;
            services.TryGetValue(typeof(T), out service);
            return service as T;
        }
    }
}

namespace torneTec.Common.Performance
{
    /// <summary>
    /// The host's log: prints each message.
    /// </summary>
    public static class Logging
    {
        public static void WriteMessage(string component, string context, string message)
        {
            Console.WriteLine("[{0}] {1}: {2}", component, context, message);
        }
    }
}

namespace torneTec.CmnDSErrorServicesInterfacesLib
{
    public enum DsUserErrorTypeConstant
    {
        DsUserErrorTypeInformation = 0,
        DsInformation = DsUserErrorTypeInformation,
        DsUserErrorTypeWarning = 1,
        dsUserErrorWarning = DsUserErrorTypeWarning,
        DsUserErrorTypeAlert = 2,
        DsUserErrorTypeUserError = 3,
        DsUserError = DsUserErrorTypeUserError,
        DsUserErrorTypeSystemError = 4,
        DsUserErrorTypeInternalError = 5,
        DsUserErrorTypeError = 6,
        DsError = DsUserErrorTypeError,
        DsUserErrorTypeFatalError = 7,
        dsUserErrorIgnoreRetry = 8,
    }

    public enum DsUserInterfaceTypeConstant
    {
        DsUserInterfaceTypeNone = 0,
        DsLog = 1,
        dsUserInterfaceTextMessages = 2,
        DsUserInterfaceTypeBasicMsgBox = 3,
        DsUserMsgBox = DsUserInterfaceTypeBasicMsgBox,
        DsUserInterfaceMsgBox = DsUserInterfaceTypeBasicMsgBox,
        dsUserInterfaceModal = 4,
    }

    public enum DsUserInterfaceResultConstant
    {
        DsUserInterfaceResultNone = 0,
        DsUserInterfaceResultOk = 1,
    }

    public interface IDsUserErrorInfos : IEnumerable
    {
        int Count { get; }
        void Add(IDsUserErrorInfo errorInfo);
    }

    public interface IDsUserErrorInfo
    {
        uint MessageID { get; set; }
        string ModuleName { get; set; }
        DsUserErrorTypeConstant ErrorType { get; set; }
        object[] Parameters { get; set; }
        IDsUserErrorInfos SubErrors { get; }
    }

    public interface IDsUserMessageInfo
    {
        DsUserInterfaceTypeConstant UIType { get; set; }
        DsUserInterfaceResultConstant Result { get; }
    }

    public interface IDsUserMessageOutput
    {
        void ShowMessage();
    }
}

namespace torneTec.CmnDSErrorServicesLib
{
    using torneTec.CmnDSErrorServicesInterfacesLib;

    /// <summary>
    /// The host's message factory: its messages print themselves to the console.
    /// </summary>
    public class UserErrorMessageFactoryClass
    {
        /// <summary>Every message shown, newest last.</summary>
        public static readonly List<UserMessage> ShownMessages = new List<UserMessage>();

        public object CreateObject(ref Guid interfaceId)
        {
            return new UserMessage();
        }

        public class UserMessage : IDsUserErrorInfo, IDsUserMessageInfo, IDsUserMessageOutput, IDsUserErrorInfos
        {
            private readonly List<IDsUserErrorInfo> subErrors = new List<IDsUserErrorInfo>();

            public uint MessageID { get; set; }
            public string ModuleName { get; set; }
            public DsUserErrorTypeConstant ErrorType { get; set; }
            public object[] Parameters { get; set; }
            public DsUserInterfaceTypeConstant UIType { get; set; }
            public DsUserInterfaceResultConstant Result { get; private set; }

            public IDsUserErrorInfos SubErrors
            {
                get { return this; }
            }

            int IDsUserErrorInfos.Count
            {
                get { return subErrors.Count; }
            }

            void IDsUserErrorInfos.Add(IDsUserErrorInfo errorInfo)
            {
                subErrors.Add(errorInfo);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return subErrors.GetEnumerator();
            }

            public void ShowMessage()
            {
                Console.WriteLine(Format(""));
                ShownMessages.Add(this);
                Result = DsUserInterfaceResultConstant.DsUserInterfaceResultOk;
            }

            private string Format(string indent)
            {
                string text = string.Format("{0}message {1} ({2}): {3}", indent, MessageID, ErrorType,
                    string.Join(", ", Array.ConvertAll(Parameters ?? new object[0], p => Convert.ToString(p))));
                foreach (UserMessage sub in subErrors)
                {
                    text += Environment.NewLine + sub.Format(indent + "  ");
                }
                return text;
            }
        }
    }
}

namespace torneTec.Common.Types.Serialization
{
    public enum StreamMode
    {
        Read = 0,
        Write = 1,
    }

    /// <summary>
    /// A settings stream of the host.
    /// </summary>
    public interface IDSSerialize
    {
        string StreamName { get; }
        void OpenStream(StreamMode mode, string name);
    }
}

namespace torneTec.Common.UserData
{
    public enum UserSettingsLevel
    {
        UserSettingsLevelUser = 1,
        User = UserSettingsLevelUser,
    }

    public interface IDSUserDataInternal
    {
        UserSettingsLevel Level { get; set; }
        IDSUserDataInternal Parent { get; set; }
        void Serialize(IDSSerialize stream);
        void Deserialize(IDSSerialize stream);
    }

    public interface IDSUserDataManager
    {
        string User { get; }
        IDSUserDataInternal RegisterUserData(int level, string clsid);
    }
}

namespace torneTec.Common.OptionsPages
{
    public interface IOptionsPage
    {
        string Title { get; }
        bool IsModified { get; }
        event EventHandler ModifiedChanged;
        void OnClosing();
        void SaveChanges();
        void ShowHelp();
        bool Validate();
    }

    public class PageRequestedEventArgs : EventArgs
    {
        private readonly List<KeyValuePair<IOptionsPage, object>> pages = new List<KeyValuePair<IOptionsPage, object>>();

        public IList<KeyValuePair<IOptionsPage, object>> Pages
        {
            get { return pages; }
        }

        public void AddPage(IOptionsPage page, object view)
        {
            pages.Add(new KeyValuePair<IOptionsPage, object>(page, view));
        }
    }

    public interface IOptionsPageRequest
    {
        event EventHandler<PageRequestedEventArgs> PageRequested;
    }
}

namespace torneTec.Common.HelpAccess
{
    public enum HelpCommands
    {
        HH_DISPLAY_TOPIC = 0,
    }

    public interface IHelpManager
    {
        void DisplayHelp(string helpFile, int topicId, HelpCommands command, int data);
    }
}

namespace torneTec.Common.xDeskControlsOptions
{
    public enum DSxDeskBlockGroupSortOrder
    {
        vxlDSxDeskSortAlphabetically = 0,
        vxlDSxDeskSortSubsystemsFirst = 1,
    }

    public interface IDsVSCOptions
    {
        bool DisplayAllVariablesInRoot { get; set; }
        bool ShowDisplayIdentifier { get; set; }
        DSxDeskBlockGroupSortOrder BlockGroupSortOrder { get; set; }
        void Serialize(IDSSerialize stream);
        void Deserialize(IDSSerialize stream);
    }
}
