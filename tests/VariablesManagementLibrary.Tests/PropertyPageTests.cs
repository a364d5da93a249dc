/*
 * Checks that a CAUUID filled by SetPropPage can be marshalled to unmanaged memory and read back
 * through OlePropertyPageHelper.Cauuid as the same GUIDs in the same order. It also checks that
 * after Dispose the element pointer reads back as zero.
 */
using System;
using System.Runtime.InteropServices;
using torneTec.VariablesManagementLibrary.Defines;
using VariableDesk;
using Xunit;

namespace torneTec.VariablesManagementLibrary.Tests
{
    public class PropertyPageTests
    {
        [Fact]
        public void SetPropPageWritesTheGuidsAsACallerReadsACauuidAndDisposeFreesThem()
        {
            Guid second = Guid.NewGuid();
            CAUUID pages = new CAUUID();
            pages.SetPropPage(new[] { PropertyPageGUIDs.VariablesPage, second });

            // The buffer is sized from CAUUID and then read as Cauuid, so the test relies on both
            // structs sharing one layout; the finally block frees it even when an assertion fails.
            IntPtr memory = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CAUUID)));
            try
            {
                Marshal.StructureToPtr(pages, memory, false);
                OlePropertyPageHelper.Cauuid read = (OlePropertyPageHelper.Cauuid)Marshal.PtrToStructure(memory, typeof(OlePropertyPageHelper.Cauuid));
                Assert.Equal(new[] { PropertyPageGUIDs.VariablesPage, second }, read.ToGuidArray());

                pages.Dispose();
                // The struct is written again after Dispose so that the buffer reflects its new
                // fields rather than the copy taken before.
                Marshal.StructureToPtr(pages, memory, false);
                read = (OlePropertyPageHelper.Cauuid)Marshal.PtrToStructure(memory, typeof(OlePropertyPageHelper.Cauuid));
                Assert.Equal(IntPtr.Zero, read.Elems);
            }
            finally
            {
                Marshal.FreeHGlobal(memory);
            }
        }
    }
}
