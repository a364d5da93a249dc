// Stand-in for the host program (ControlDesk): platform management interfaces
// (torneTec.InterfaceDefinitions.PlatformManagement).
using System;

namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;

    [Flags]
    public enum LoadOption
    {
        DownloadSegments_Code = 1,
        DownloadSegments_DataType = 2,
        DownloadSegments_Ecc = 4,
    }

    public interface IExperimentPlatformAccess
    {
        IPlatformObject GetPlatform(string platformName);
    }

    public interface IRegisteredPlatforms
    {
        object this[string poName] { get; }
    }

    public interface IPlatformManagementAccess
    {
        IRegisteredPlatforms RegisteredPlatforms { get; }
    }
}

namespace torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces
{
    public interface IPlatformObject
    {
        string PoName { get; }
    }

    public interface IRealTimeApplication
    {
        string FullPath { get; }
        string Name { get; }
        DateTime BuildDateTime { get; }
    }

    public interface IRTApplicationSupportingPlatform
    {
        IRealTimeApplication LoadRTApplication(string fileName, torneTec.InterfaceDefinitions.PlatformManagement.LoadOption options);
    }
}
