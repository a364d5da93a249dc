/*
 * Makes each test start as a new host process would. Start clears the static, non-public,
 * assignable reference fields of the listed helper types, empties the registered services, resets
 * the database manager and the shown error messages, and then starts a host with the project
 * Demo.CDP. This state is static, so the assembly attribute turns off parallel test runs.
 * NewFolder gives each test its own temporary folder, which is not deleted afterwards.
 */
using System;
using System.IO;
using System.Reflection;
using torneTec.CmnDSErrorServicesLib;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.Types.Utilities;
using torneTec.ControlDeskHost;
using torneTec.VariablesManagementLibrary.Helpers;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace torneTec.VariablesManagementLibrary.Tests
{
    /// <summary>
    /// Each test is a new host process: the library's singletons and the host's services start anew.
    /// </summary>
    public static class HostProcess
    {
        private static readonly string[] Singletons =
        {
            "torneTec.VariablesManagementLibrary.Helpers.ProjectExperimentHelper",
            "torneTec.VariablesManagementLibrary.Helpers.VariablesManagementHelper",
            "torneTec.VariablesManagementLibrary.Helpers.VarDescHelper",
            "torneTec.VariablesManagementLibrary.Helpers.GlobalStateManagerHelper",
            "torneTec.VariablesManagementLibrary.Helpers.ReadServices",
        };

        public static string DataFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "vm-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static HostProgram Start(string projectFolder, params string[] platforms)
        {
            Assembly library = typeof(DotNetProvider).Assembly;
            foreach (string name in Singletons)
            {
                // A type name that no longer exists makes GetType return null and GetFields throw,
                // failing every test at start.
                foreach (FieldInfo field in library.GetType(name).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                {
                    // Value-type, readonly and const fields are left alone; only reference fields
                    // that can be assigned are set to null.
                    if (!field.FieldType.IsValueType && !field.IsInitOnly && !field.IsLiteral)
                    {
                        field.SetValue(null, null);
                    }
                }
            }
            ServiceAccess.Clear();
            DatabaseManagerClass.Reset();
            UserErrorMessageFactoryClass.ShownMessages.Clear();
            return HostProgram.Start(projectFolder, "Demo.CDP", platforms);
        }
    }
}
