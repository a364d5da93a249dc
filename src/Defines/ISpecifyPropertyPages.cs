/*
 * Imports the COM interface with this fixed GUID, whose GetPages fills a CAUUID passed by
 * reference.
 */
namespace torneTec.VariablesManagementLibrary.Defines
{
    using System.Runtime.InteropServices;

    [ComImport]
    [Guid("B196B28B-BAB4-101A-B69C-00AA00341D07")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISpecifyPropertyPages
    {
        void GetPages(ref CAUUID pages);
    }
}
