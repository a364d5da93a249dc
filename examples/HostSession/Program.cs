// The example plays the host program's part (ControlDesk) on the stand-ins in stubs/: it starts
// the host, hands it the library, adds an A2L file, assigns the platform, saves the project and
// reads the result back through the automation objects.
using System;
using System.IO;
using torneTec.ProjectExperimentInternalLib5;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.VariablesManagementLibrary.Automation;
using torneTec.VariablesManagementLibrary.Helpers;
using torneTec.VariablesManagementLibrary.VariableServices;

namespace torneTec.ControlDeskHost.Example
{
    /// <summary>
    /// Runs one scripted host session from the command line, with the A2L file path as its first
    /// argument. It starts a host on a project folder and connects its provider, fires a load
    /// update, imports the A2L file's descriptions and assigns each to platform "ECU1", then fires
    /// a save update. It then walks that platform's descriptions through the automation interfaces,
    /// printing each variable's name, type and access, plus the converted value of the first
    /// readable variable. It returns 2 when the file argument is missing and 0 once the walk
    /// finishes.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // With no argument it prints the usage line and returns 2 before any host or folder is
            // created.
            if (args.Length < 1)
            {
                Console.WriteLine("usage: HostSession.exe <file.a2l> [project folder]");
                return 2;
            }
            string a2lFile = Path.GetFullPath(args[0]);
            // A given second argument is used as it stands; otherwise the GUID in "N" format (32
            // hex digits, no dashes) gives each run its own folder under the temp path.
            string folder = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "HostSession-" + Guid.NewGuid().ToString("N"));

            // The host starts: services, project, experiment and platform; icons and variable services.
            HostProgram host = HostProgram.Start(folder, "Demo.CDP", "ECU1");
            // A failure here is only reported by its exception type name, and the session carries
            // on without the connections.
            try
            {
                host.DotNetProvider.ConnectToOtherComponents();
            }
            catch (Exception e)
            {
                Console.WriteLine("ConnectToOtherComponents needs WPF and the native selection control, which Mono lacks: {0}", e.GetType().Name);
            }
            // The load update fires before any description is imported, and the save update below
            // fires only after every imported description has its platform.
            host.FireProject(UpdateReason.Load);

            foreach (VmVsVariableDescription description in host.VariablesManagement.VariableDescriptions.Import(a2lFile))
            {
                description.AssignPlatform("ECU1");
            }
            host.FireProject(UpdateReason.Save);

            IXaVariableDescriptions descriptions = (IXaVariableDescriptions)host.VariablesManagement.GetVariableDescriptionsForPlatform("ECU1").AutomationObject;
            for (int i = 0; i < descriptions.Count; i++)
            {
                IXaVariableDescription description = descriptions.Item(i);
                Console.WriteLine("Variable description {0}: {1}", description.Name, description.FullName);
                // Pairs the i-th automation description with the i-th entry of the
                // variables-management collection by index, and casts that entry to reach its
                // variables.
                VmVsVariableDescription vmDescription = (VmVsVariableDescription)host.VariablesManagement.VariableDescriptions.Item(i);
                IXaVariables variables = (IXaVariables)host.DotNetProvider.GetIXaVariables(vmDescription.VariableDescription.Variables);
                XaBaseVariable readable = null;
                for (int v = 0; v < variables.Count; v++)
                {
                    XaBaseVariable variable = (XaBaseVariable)variables.Item(v);
                    Console.WriteLine("  {0,-12} {1,-22} readable={2} writable={3}", variable.UniqueName, variable.Type, variable.IsReadable, variable.IsWritable);
                    // Keeps the first readable variable, since once it is set the ?? leaves it
                    // alone; for example, with variables read-only, readable, readable, the second
                    // one is kept.
                    readable = readable ?? (variable.IsReadable ? variable : null);
                }
                if (readable != null)
                {
                    // A ServiceException from the converted value is printed, and the loop goes on
                    // to the next description; any other exception leaves Main.
                    try
                    {
                        Console.WriteLine("  {0} = {1}", readable.UniqueName, readable.ValueConverted);
                    }
                    catch (ServiceException e)
                    {
                        Console.WriteLine("  reading {0}: {1}", readable.UniqueName, e.Message);
                    }
                }
            }
            Console.WriteLine("Project folder: {0}", folder);
            return 0;
        }
    }
}
