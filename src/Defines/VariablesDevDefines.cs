using System;
using torneTec.Common.VariableServices;
using System.Runtime.InteropServices;

namespace torneTec.VariablesManagementLibrary.Defines
{
    /// <summary>
    /// This mirrors the COM CAUUID layout: a 32-bit count followed by a pointer to that many GUIDs.
    /// The field order must stay as it is.
    /// </summary>
    [ComVisible(false)]
    public struct CAUUID : IDisposable
    {
        private UInt32 elementsCount;   /* Count of elements */
        private IntPtr elements;  	/* Pointer to the elements themselves */

        /// <summary>
        /// Sets the external property page which is called by the IVsVariablesManagement implementation 
        /// and obtained by one corresponding MMC implementation which calls back through the
        /// XaVarDevVariablesManagement implementation.
        /// To return no property page the thePage array should be initialized with zero elements.
        /// </summary>
        /// <param name="thePage">GUID array of a variables external property page.</param>
        public void SetPropPage(Guid[] thePage)
        {
            elementsCount = Convert.ToUInt32(thePage.Length);
            // Each GUID takes 16 bytes, so 3 pages give 48 bytes. The array lives in CoTaskMem,
            // and only one owner may free it.
            elements = Marshal.AllocCoTaskMem(Convert.ToInt32(elementsCount) * 16);

            byte[] guid = new byte[16 * elementsCount];

            for (int i = 0; i < elementsCount; i++)
            {
                // ToByteArray yields the GUID in its in-memory byte layout.
                guid = thePage[i].ToByteArray();
                for (int j = 0; j < 16; j++)
                {
                    Marshal.WriteByte(elements, (i * 16) + j, guid[j]);
                }
            }
        }

        /// <summary>
        /// Freeing IntPtr.Zero does nothing, so a repeated Dispose is harmless. A copy of this
        /// struct keeps the old pointer, though, and must not be disposed as well.
        /// </summary>
        public void Dispose()
        {
            Marshal.FreeCoTaskMem(elements);
            elements = IntPtr.Zero;
        }
    }
}
