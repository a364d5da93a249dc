using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using torneTec.Common.Automation.Events;
using torneTec.ControlDeskHost;
using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.ProjectExperimentInternalLib5;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ValueStoreKernelLib3;
using torneTec.VariablesManagementLibrary.Automation;
using torneTec.VariablesManagementLibrary.Helpers;
using torneTec.VariablesManagementLibrary.VariableServices;
using Xunit;

namespace torneTec.VariablesManagementLibrary.Tests
{
    public class AutomationTests
    {
        /// <summary>
        /// Takes the first item of what the import returns. The path comes from
        /// HostProcess.DataFile, so engine.a2l must sit in a Data folder beside the test binaries.
        /// </summary>
        private static VmVsVariableDescription Import(HostProgram host)
        {
            return (VmVsVariableDescription)host.VariablesManagement.VariableDescriptions.Import(HostProcess.DataFile("engine.a2l")).Item(0);
        }

        /// <summary>
        /// A host whose project's saved database holds engine as active on ECU1, loaded and assigned again.
        /// </summary>
        private static HostProgram LoadActiveDescription(out VmVsVariableDescription description)
        {
            string folder = HostProcess.NewFolder();
            // The first host only writes the database: the description is activated, entered as
            // ECU1's device information and saved into the folder that the second host reuses.
            HostProgram earlier = HostProcess.Start(folder, "ECU1");
            VmVsVariableDescription imported = Import(earlier);
            imported.VariableDescription.Activate();
            earlier.Devices.InsertDeviceInfo("ECU1", imported.VariableDescription);
            earlier.VariablesManagement.Save();

            // HostProcess.Start clears the library's singletons and the registered services, so
            // the second host does not share the first host's objects; it sees the description
            // through the restored database item and the Load update.
            HostProgram host = HostProcess.Start(folder, "ECU1");
            host.RestoreDatabaseItem();
            host.FireProject(UpdateReason.Load);
            // Item(0) relies on the saved database holding just the one description imported
            // above.
            description = (VmVsVariableDescription)host.VariablesManagement.VariableDescriptions.Item(0);
            description.AssignPlatform("ECU1");
            return host;
        }

        private static Dictionary<string, object> Facades(IXaVariables variables)
        {
            Dictionary<string, object> facades = new Dictionary<string, object>();
            // IXaVariables gives only an enumerator, so EnumerableOf wraps it for foreach; two
            // variables with the same unique name would make Add throw.
            foreach (object facade in (IEnumerable)new EnumerableOf(variables.GetEnumerator()))
            {
                facades.Add(((XaBaseVariable)facade).UniqueName, facade);
            }
            return facades;
        }

        /// <summary>
        /// Hands out the same enumerator on every call, so a second enumeration continues from
        /// where the first stopped instead of starting over.
        /// </summary>
        private class EnumerableOf : IEnumerable
        {
            private readonly IEnumerator enumerator;

            public EnumerableOf(IEnumerator enumerator)
            {
                this.enumerator = enumerator;
            }

            public IEnumerator GetEnumerator()
            {
                return enumerator;
            }
        }

        [Fact]
        public void ThePlatformCollectionCountsFindsAndEnumeratesItsDescriptions()
        {
            HostProgram host = HostProcess.Start(HostProcess.NewFolder(), "ECU1");
            VmVsVariableDescription description = Import(host);
            description.AssignPlatform("ECU1");
            // The platform's collection is asked for only after AssignPlatform, so it holds the
            // imported description.
            IXaVariableDescriptions descriptions = (IXaVariableDescriptions)host.VariablesManagement.GetVariableDescriptionsForPlatform("ECU1").AutomationObject;

            Assert.Equal(1, descriptions.Count);
            Assert.Equal("engine", descriptions.Item(0).Name);
            Assert.Equal("engine", descriptions.Item("engine").Name);
            // An unknown name gives null here, while Contains with an empty name throws; the
            // variables collection below throws on an unknown name instead.
            Assert.Null(descriptions.Item("other"));
            Assert.True(descriptions.Contains("engine"));
            Assert.False(descriptions.Contains("other"));
            Assert.Throws<ArgumentException>(() => descriptions.Contains(string.Empty));
            // The enumeration yields the VmVsVariableDescription itself, not its AutomationObject.
            Assert.Equal(new object[] { description }, new EnumerableOf(descriptions.GetEnumerator()).Cast<object>());
        }

        [Fact]
        public void AnInactiveDescriptionAnswersItsNameFullNameAndState()
        {
            // No platform is added and the description is never activated, so its automation
            // object is the plain IXaVariableDescription and Active is false.
            HostProgram host = HostProcess.Start(HostProcess.NewFolder());
            VmVsVariableDescription description = Import(host);

            IXaVariableDescription automation = (IXaVariableDescription)description.AutomationObject;

            Assert.Equal("engine", automation.Name);
            // FullName is the description's storage path, a backslash and the file name.
            Assert.Equal(description.NIVariableDescription.StoragePath + "\\engine.a2l", automation.FullName);
            Assert.False(automation.Active);
        }

        [Fact]
        public void AnActiveDescriptionAnswersItsNameFullNameAndVariables()
        {
            VmVsVariableDescription description;
            LoadActiveDescription(out description);

            // Only an activated description casts to IXaActiveVariableDescription and exposes
            // Variables; engine.a2l yields 9 of them.
            IXaActiveVariableDescription automation = (IXaActiveVariableDescription)description.AutomationObject;

            Assert.Equal("engine", automation.Name);
            Assert.Equal(description.NIVariableDescription.StoragePath + "\\engine.a2l", automation.FullName);
            Assert.Equal(9, automation.Variables.Count);
        }

        [Fact]
        public void TheVariablesCollectionCountsFindsAndRefusesWhatItDoesNotHold()
        {
            HostProgram host = HostProcess.Start(HostProcess.NewFolder());
            VmVsVariableDescription description = Import(host);
            // DotNetProvider builds this collection straight from the description's variables,
            // without activation or platform.
            IXaVariables variables = (IXaVariables)host.DotNetProvider.GetIXaVariables(description.VariableDescription.Variables);

            Assert.Equal(9, variables.Count);
            Assert.Equal("nEngine", ((IXaMeasurementVariable)variables.Item(0)).Identifier.UniqueName);
            Assert.IsType<XaParameterVariable>(variables.Item("kIdle"));
            Assert.True(variables.Contains("kIdle"));
            Assert.False(variables.Contains("unknown"));
            // An unknown name throws IndexOutOfRangeException from Item, while Contains answers
            // false for the same name.
            Assert.Throws<IndexOutOfRangeException>(() => variables.Item("unknown"));
            // Item takes an object; anything that is neither a string nor an integer is refused
            // with a ServiceException.
            ServiceException notANumber = Assert.Throws<ServiceException>(() => variables.Item(new object()));
            Assert.Equal("Only strings and integer values supported.", notANumber.Message);
        }

        [Fact]
        public void EachVariableGetsTheFacadeOfItsKindWithItsIdentifierTypeAccessAndSizes()
        {
            VmVsVariableDescription description;
            LoadActiveDescription(out description);
            Dictionary<string, object> facades = Facades(((IXaActiveVariableDescription)description.AutomationObject).Variables);

            IXaParameterVariable idle = (IXaParameterVariable)facades["kIdle"];
            Assert.Equal("ECU1", idle.Identifier.PlatformName);
            Assert.Equal(VariableType.sd_TAVT_Value, idle.Type);
            Assert.True(idle.IsReadable && idle.IsWritable);
            // kLimit is a parameter like kIdle but is not writable, which the write test below
            // relies on.
            Assert.False(((IXaParameterVariable)facades["kLimit"]).IsWritable);
            IXaMeasurementVariable speed = (IXaMeasurementVariable)facades["nEngine"];
            Assert.Equal(VariableType.sd_TAVT_ScalarCurve, speed.Type);
            Assert.True(speed.IsReadable);
            Assert.Equal(VariableType.sd_TAVT_String, ((IXaStringVariable)facades["sVariant"]).Type);
            IXaCurveVariable ignition = (IXaCurveVariable)facades["cIgnition"];
            Assert.Equal(VariableType.sd_TAVT_Curve, ignition.Type);
            Assert.Equal(6, ((IXaStandardAxis)ignition.Axis).Size);
            IXaMapVariable fuel = (IXaMapVariable)facades["mFuel"];
            Assert.Equal(VariableType.sd_TAVT_Map, fuel.Type);
            // The map's function values are 8 by 5, matching the 8 points of its common X axis and
            // the 5 of its fixed Y axis.
            Assert.Equal(new[] { 8, 5 }, new[] { fuel.FunctionValues.Size.X, fuel.FunctionValues.Size.Y });
            Assert.Equal(AxisType.Common, ((IXaCommonAxisVariable)fuel.XAxis).AxisType);
            Assert.Equal(5, ((IXaFixedAxis)fuel.YAxis).Size);
            // Array sizes always carry three dimensions, with unused ones given as 1: tCylinders
            // is 4 by 1 by 1, bTrim 3 by 2 by 1.
            Assert.Equal(new[] { 4, 1, 1 }, ((IXaMeasurementArrayVariable)facades["tCylinders"]).Sizes);
            Assert.Equal(new[] { 3, 2, 1 }, ((IXaValueBlockVariable)facades["bTrim"]).Sizes);
            IXaCommonAxisVariable speedAxis = (IXaCommonAxisVariable)facades["aSpeed"];
            Assert.Equal(8, speedAxis.Size);
            Assert.Equal(VariableType.sd_TAVT_ArbitraryArray, speedAxis.Type);
        }

        [Fact]
        public void ValuesAreReadAndWrittenOnlyPastTheChecksAndTheLicenceStandInRefusesThem()
        {
            VmVsVariableDescription description;
            HostProgram host = LoadActiveDescription(out description);
            IXaVariables variables = ((IXaActiveVariableDescription)description.AutomationObject).Variables;
            IXaParameterVariable idle = (IXaParameterVariable)variables.Item("kIdle");
            IXaParameterVariable limit = (IXaParameterVariable)variables.Item("kLimit");
            IXaMeasurementVariable speed = (IXaMeasurementVariable)variables.Item("nEngine");

            // Reads of a measurement and a parameter both stop at the licence check.
            Assert.Equal("License not found.", Assert.Throws<ServiceException>(() => speed.ValueConverted).Message);
            Assert.Equal("License not found.", Assert.Throws<ServiceException>(() => idle.ValueSource).Message);
            // The order of checks shows here: kLimit fails on writability, kIdle on the offline
            // value store, and only after ECU1 goes online does kIdle reach the licence check.
            Assert.Equal("Variable is not writable on target system.", Assert.Throws<ServiceException>(() => limit.ValueConverted = 1.0).Message);
            Assert.Equal("Variable value store is not in online mode.", Assert.Throws<ServiceException>(() => idle.ValueConverted = 1.0).Message);
            ((Device)host.Devices.QueryDeviceInterface("ECU1")).State = Device.StateOnline;
            Assert.Equal("License not found.", Assert.Throws<ServiceException>(() => idle.ValueConverted = 1.0).Message);
            IXaMapVariable map = (IXaMapVariable)variables.Item("mFuel");
            Assert.Equal("License not found.", Assert.Throws<ServiceException>(() => map.ValueConverted = new object[] { new object[8], new object[5], new object[8, 5] }).Message);
            // A scalar written to a map fails the format check before any licence check, while the
            // three-part curve-plus-axes value passes it.
            Assert.Equal("array data format not compatible with variable.", Assert.Throws<ServiceException>(() => map.ValueConverted = 1.0).Message);
            IXaMatrixVariable fuel = map.FunctionValues;
            Assert.Equal("License not found.", Assert.Throws<ServiceException>(() => ((IXaCurveVariable)variables.Item("cIgnition")).FunctionValues.ValueConverted = new object[6]).Message);
            Assert.Equal("License not found.", Assert.Throws<ServiceException>(() => fuel.ValueConverted = new object[8, 5]).Message);
            // The 8 by 5 matrix passes the shape check and the transposed 5 by 8 one is refused as
            // an incompatible type.
            Assert.Equal("Incompatible data type.", Assert.Throws<ServiceException>(() => fuel.ValueConverted = new object[5, 8]).Message);
            Assert.Equal("License not found.", Assert.Throws<ServiceException>(() => ((IXaValueBlockVariable)variables.Item("bTrim")).ValueConverted = new object[3, 2]).Message);
            // No write got past the checks, so the device has recorded no values.
            Assert.Empty(((Device)host.Devices.QueryDeviceInterface("ECU1")).Values);

            XaValueBlockVariable trim = (XaValueBlockVariable)variables.Item("bTrim");
            IValueStore store = (IValueStore)Call(trim, typeof(XaBaseVariable), "CreateAndConfigureConvertedValueStoreObject");
            // A 3 by 2 input ends up in the store column by column: rows {1,2},{3,4},{5,6} give 1,
            // 3, 5, 2, 4, 6.
            Call(trim, typeof(XaArrayBase), "CorrectInputValueDimensionsAndSetValue", store, new double[,] { { 1, 2 }, { 3, 4 }, { 5, 6 } });
            Assert.Equal(new object[] { 1.0, 3.0, 5.0, 2.0, 4.0, 6.0 }, store.Value);
            // Convert2DArray keeps the rows: the 2 by 2 input becomes two object arrays, {0, 1}
            // and {5, 7}, as doubles.
            object[] curve = (object[])Call(variables.Item("cIgnition"), typeof(XaCurveVariable), "Convert2DArray", new double[,] { { 0, 1 }, { 5, 7 } }, new ValueStore());
            Assert.Equal(new object[] { new object[] { 0.0, 1.0 }, new object[] { 5.0, 7.0 } }, curve);
        }

        /// <summary>
        /// Calls a write step of a facade that the licence check keeps a value write from reaching here.
        /// </summary>
        private static object Call(object facade, Type declaringType, string step, params object[] arguments)
        {
            // The declaring type is passed because a private instance method is found on the type
            // that declares it; a misspelled step makes GetMethod return null and Invoke throw.
            return declaringType.GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(facade, arguments);
        }

        [Fact]
        public void TheVariablesManagementDescribesItsEventSourceAndFiresItsEvents()
        {
            // Runs without a host: the management object and its parent are created directly.
            XaVariablesManagement variablesManagement = new XaVariablesManagement();
            IEventSourceInformation parent = new XaVariablesManagement();
            variablesManagement.SetParent(parent);
            variablesManagement.SetUniqueKey(new[] { 7 });
            List<IXaVariableDescription> added = new List<IXaVariableDescription>();
            variablesManagement.VariableDescriptionAdded += added.Add;

            // A null description still reaches the handler, so the event is raised once with null.
            variablesManagement.FireVariableDescriptionAdded(null);

            Assert.Equal("VariablesManagement", variablesManagement.Name);
            Assert.Same(parent, variablesManagement.Parent);
            Assert.Equal(new[] { 7 }, variablesManagement.UniqueKey);
            Assert.Single(added);
        }
    }
}
