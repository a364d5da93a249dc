/*
 * Holds the fixed GUID that identifies the variables property page.
 */
using System;
using System.Runtime.InteropServices;

namespace torneTec.VariablesManagementLibrary.Defines
{
    public struct PropertyPageGUIDs
    {
        public static Guid VariablesPage = new Guid("739D1134-F4D9-49CA-9609-02EF09AE570A");
    }
}
