/*
 * Loads the native variable-selection-control library once into a shared module handle and exposes
 * its exported functions to managed code. Initialize must run before any of the ...Net wrappers.
 * Each wrapper looks up its export by name in that handle with GetProcAddress, turns the address
 * into a cdecl delegate with Marshal.GetDelegateForFunctionPointer and calls it straight away; no
 * delegate is cached. Terminate frees the module and clears the handle, so a later Initialize
 * loads it again. A static flag lets callers mark the control as stale and have RefreshVSC perform
 * a single native refresh.
 */
using torneTec.Common.BasicVarDesc;
using torneTec.Common.xDeskControlsOptions;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace torneTec.VariablesManagementLibrary.Helpers
{
    /// <summary>
    /// This class is responsible for loading the DLL/Assembly file of the VariableSelectionControl control
    /// and to provide various methods of the control class. The delegates are being used to provide an access
    /// to the control.
    /// </summary>
    internal static class VariableSelectionControlHelper
    {
        #region Kernel 32 API

        /// <summary>
        /// SetLastError is on for these imports, so a parameterless Win32Exception thrown right
        /// after a failed call carries that call's error code.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern IntPtr LoadLibrary(string name);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern IntPtr GetProcAddress(IntPtr handleModule, string name);

        /// <summary>
        /// Unlike the other two imports this one is public; Terminate ignores its return value and
        /// clears the handle regardless.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern bool FreeLibrary(IntPtr handleModule);

        #endregion Kernel 32 API

        #region User Defined Data Types

        #region Delegates

        /// <summary>
        /// Each delegate below is used by the wrapper that looks up the export of the same name;
        /// cdecl means the caller cleans the stack, so it has to agree with the native function,
        /// and IUnknown marshaling passes objects as raw interface pointers rather than variants.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void VSCAddVariableDescription([MarshalAs(UnmanagedType.IUnknown)] object variableDescription);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void VSCRemoveVariableDescription([MarshalAs(UnmanagedType.IUnknown)] object variableDescription);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void VSCRefresh();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void RefreshVariableByNameStringListFilterObject();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TerminateVMVariableDescriptions();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void VSCSelectVariables([MarshalAs(UnmanagedType.IUnknown)] object variables);

        /// <summary>
        /// The native side writes an interface pointer into the out parameter, and the marshaler
        /// turns it into a managed wrapper, or null when the pointer is null.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void VSCGetSelectedVariables([MarshalAs(UnmanagedType.IUnknown)] out object variables);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void VSCShowButtonArea();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void VSCHideButtonArea();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void VSCGetOptions([MarshalAs(UnmanagedType.IUnknown)] out object options);

        /// <summary>
        /// UnmanagedType.Bool sends the flag as a 4-byte Win32 BOOL, 0 for false and 1 for true.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void VSCSetDisplaySubSystemFirst([MarshalAs(UnmanagedType.Bool)] bool displaySubSystemFirst);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint VSCGetFlags();

        /// <summary>
        /// The string crosses as a BSTR allocated by the marshaler for the call; the bool return
        /// has no MarshalAs, so it is read with the default 4-byte BOOL rule, where any nonzero
        /// value means true.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool ReloadVariableDescription([MarshalAs(UnmanagedType.IUnknown)] object variableDescription,
                                                       [MarshalAs(UnmanagedType.BStr)] string platform);
        #endregion Delegates

        #endregion User Defined Data Types

        #region Private Fields & Properties

        /// <summary>
        /// Module handle shared by every wrapper; IntPtr.Zero means not loaded, which is the state
        /// Initialize tests for and Terminate restores.
        /// </summary>
        private static IntPtr dllHandle = IntPtr.Zero;

        /// <summary>
        /// Set by callers when the selection control's contents are out of date; RefreshVSC checks
        /// and clears it, so several requests collapse into one native refresh.
        /// </summary>
        private static bool refreshVSCNeeded = false;
        public static bool RefreshVSCNeeded
        {
            get { return refreshVSCNeeded; }
            set { refreshVSCNeeded = value; }
        }

        #endregion Private Fields & Properties

        #region Public Methods

        /// <summary>
        /// Repeated calls are harmless: once a handle is held nothing is loaded again, and later
        /// calls do not raise the module's reference count.
        /// </summary>
        public static void Initialize()
        {
            if (VariableSelectionControlHelper.dllHandle == IntPtr.Zero)
            {
                // Only a file name is passed, so Windows resolves it through its standard DLL
                // search order.
                VariableSelectionControlHelper.dllHandle = VariableSelectionControlHelper.LoadLibrary("VariablesManagementU.dll");

                if (VariableSelectionControlHelper.dllHandle == IntPtr.Zero)
                {
                    // Tried only when the first name fails to load; if both files are present, the
                    // first name is the one used.
                    VariableSelectionControlHelper.dllHandle = VariableSelectionControlHelper.LoadLibrary("VariablesManagementUD.dll");
                }

                if (VariableSelectionControlHelper.dllHandle == IntPtr.Zero)
                {
                    // The error code comes from the second, failed LoadLibrary because
                    // SetLastError is on and no other marshaled call comes between them; dllHandle
                    // stays zero, so a later Initialize tries both names again.
                    throw new System.ComponentModel.Win32Exception();
                }
            }
        }

        public static void Terminate()
        {
            if (VariableSelectionControlHelper.dllHandle != System.IntPtr.Zero)
            {
                VariableSelectionControlHelper.FreeLibrary(VariableSelectionControlHelper.dllHandle);
                // Resetting to zero lets a later Initialize load the module again and turns a
                // second Terminate into a no-op.
                VariableSelectionControlHelper.dllHandle = System.IntPtr.Zero;
            }
        }

        /// <summary>
        /// Reads the DebuggableAttribute of this managed assembly, not of the native module, and
        /// reports its JIT tracking setting. With no such attribute the result is false; if several
        /// were present the last one examined would decide, because the loop overwrites isDebug
        /// without breaking.
        /// </summary>
        public static bool IsDebug()
        {
            Assembly assemblyInfo = Assembly.GetExecutingAssembly();
            bool isDebug = false;
            object[] assemblyCustomAttribute = assemblyInfo.GetCustomAttributes(false);

            foreach (object attribute in assemblyCustomAttribute)
            {
                if (attribute is DebuggableAttribute)
                {
                    isDebug = (attribute as DebuggableAttribute).IsJITTrackingEnabled;
                }
            }

            return isDebug;
        }

        public static void RefreshVSC()
        {
            if (RefreshVSCNeeded)
            {
                // The wait cursor covers the native refresh, which runs synchronously on the
                // calling thread.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                VariableSelectionControlHelper.VSCRefreshNet();

                // Cleared only after the native call returns, so an exception from VSCRefreshNet
                // leaves the flag set and the next RefreshVSC tries the refresh again.
                refreshVSCNeeded = false;

                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        #endregion Public Methods

        #region Private Methods and Delegates

        #region VSC Delegates

        /// <summary>
        /// The same four steps recur in every wrapper below: resolve the export by its exact name,
        /// throw Win32Exception with GetProcAddress's error code if it is missing, wrap the address
        /// in the matching delegate type, and invoke it. Because the lookup reads dllHandle on
        /// every call, a module reloaded after Terminate and Initialize is picked up without
        /// further work.
        /// </summary>
        public static Variables VSCGetSelectedVariablesNet()
        {
            IntPtr procAddress = VariableSelectionControlHelper.GetProcAddress(VariableSelectionControlHelper.dllHandle, "VSCGetSelectedVariables");

            if (procAddress == IntPtr.Zero)
            {
                throw new Win32Exception();
            }

            VariableSelectionControlHelper.VSCGetSelectedVariables VSCGetSelectedVariables =
                (VariableSelectionControlHelper.VSCGetSelectedVariables)Marshal.GetDelegateForFunctionPointer
                (procAddress, typeof(VariableSelectionControlHelper.VSCGetSelectedVariables));

            Object variables = null;
            VSCGetSelectedVariables(out variables);

            // The as cast yields null both when the native side returned no object and when the
            // object is not a Variables instance; callers cannot tell these cases apart.
            return variables as Variables;
        }

        public static void VSCSelectVariablesNet(Object variables)
        {
            IntPtr procAddress = VariableSelectionControlHelper.GetProcAddress(VariableSelectionControlHelper.dllHandle, "VSCSelectVariables");

            if (procAddress == IntPtr.Zero)
            {
                throw new Win32Exception();
            }

            VariableSelectionControlHelper.VSCSelectVariables VSCSelectVariables =
                (VariableSelectionControlHelper.VSCSelectVariables)Marshal.GetDelegateForFunctionPointer
                (procAddress, typeof(VariableSelectionControlHelper.VSCSelectVariables));

            // The parameter is typed object rather than Variables, so whatever the caller passes
            // is forwarded to the native side without a type check.
            VSCSelectVariables(variables);
        }

        public static void VSCShowButtonAreaNet()
        {
            IntPtr procAddress = VariableSelectionControlHelper.GetProcAddress(VariableSelectionControlHelper.dllHandle, "VSCShowButtonArea");

            if (procAddress == IntPtr.Zero)
            {
                throw new Win32Exception();
            }

            VariableSelectionControlHelper.VSCShowButtonArea VSCShowButtonArea =
                (VariableSelectionControlHelper.VSCShowButtonArea)Marshal.GetDelegateForFunctionPointer
                (procAddress, typeof(VariableSelectionControlHelper.VSCShowButtonArea));

            VSCShowButtonArea();
        }

        public static void VSCHideButtonAreaNet()
        {
            IntPtr procAddress = VariableSelectionControlHelper.GetProcAddress(VariableSelectionControlHelper.dllHandle, "VSCHideButtonArea");

            if (procAddress == IntPtr.Zero)
            {
                throw new Win32Exception();
            }

            VariableSelectionControlHelper.VSCHideButtonArea VSCHideButtonArea =
                (VariableSelectionControlHelper.VSCHideButtonArea)Marshal.GetDelegateForFunctionPointer
                (procAddress, typeof(VariableSelectionControlHelper.VSCHideButtonArea));

            VSCHideButtonArea();
        }

        public static IDsVSCOptions VSCGetOptionsNet()
        {
            IntPtr procAddress = VariableSelectionControlHelper.GetProcAddress(VariableSelectionControlHelper.dllHandle, "VSCGetOptions");

            if (procAddress == IntPtr.Zero)
            {
                throw new Win32Exception();
            }

            VariableSelectionControlHelper.VSCGetOptions VSCGetOptions =
                (VariableSelectionControlHelper.VSCGetOptions)Marshal.GetDelegateForFunctionPointer
                (procAddress, typeof(VariableSelectionControlHelper.VSCGetOptions));

            Object options = null;
            VSCGetOptions(out options);

            // Returns null when the native side supplies nothing or an object that does not
            // implement IDsVSCOptions.
            return options as IDsVSCOptions;
        }

        public static void VSCSetDisplaySubSystemFirstNet(bool displaySubSystemFirst)
        {
            IntPtr procAddress = VariableSelectionControlHelper.GetProcAddress(VariableSelectionControlHelper.dllHandle, "VSCSetDisplaySubSystemFirst");

            if (procAddress == IntPtr.Zero)
            {
                throw new Win32Exception();
            }

            VariableSelectionControlHelper.VSCSetDisplaySubSystemFirst VSCSetDisplaySubSystemFirst =
                (VariableSelectionControlHelper.VSCSetDisplaySubSystemFirst)Marshal.GetDelegateForFunctionPointer
                (procAddress, typeof(VariableSelectionControlHelper.VSCSetDisplaySubSystemFirst));

            VSCSetDisplaySubSystemFirst(displaySubSystemFirst);
        }

        public static uint VSCGetFlagsNet()
        {
            IntPtr procAddress = VariableSelectionControlHelper.GetProcAddress(VariableSelectionControlHelper.dllHandle, "VSCGetFlags");

            if (procAddress == IntPtr.Zero)
            {
                throw new Win32Exception();
            }

            VariableSelectionControlHelper.VSCGetFlags VSCGetFlags =
                (VariableSelectionControlHelper.VSCGetFlags)Marshal.GetDelegateForFunctionPointer
                (procAddress, typeof(VariableSelectionControlHelper.VSCGetFlags));

            // The flags come back as a raw unsigned 32-bit value; no bit is interpreted here.
            return VSCGetFlags();
        }

        public static void VSCRefreshNet()
        {
            IntPtr procAddress = VariableSelectionControlHelper.GetProcAddress(VariableSelectionControlHelper.dllHandle, "VSCRefresh");

            if (procAddress == IntPtr.Zero)
            {
                throw new Win32Exception();
            }

            VariableSelectionControlHelper.VSCRefresh VSCRefresh =
                (VariableSelectionControlHelper.VSCRefresh)Marshal.GetDelegateForFunctionPointer
                (procAddress, typeof(VariableSelectionControlHelper.VSCRefresh));

            // Called directly, this refreshes regardless of RefreshVSCNeeded; RefreshVSC is the
            // path that checks and clears that flag.
            VSCRefresh();
        }

        public static void VSCAddVariableDescriptionNet(Object variableDescription)
        {
            IntPtr procAddress = VariableSelectionControlHelper.GetProcAddress(VariableSelectionControlHelper.dllHandle, "VSCAddVariableDescription");

            if (procAddress == IntPtr.Zero)
            {
                throw new Win32Exception();
            }

            VariableSelectionControlHelper.VSCAddVariableDescription VSCAddVariableDescription =
                (VariableSelectionControlHelper.VSCAddVariableDescription)Marshal.GetDelegateForFunctionPointer
                (procAddress, typeof(VariableSelectionControlHelper.VSCAddVariableDescription));

            // Add and remove are separate exports, and nothing here records which descriptions
            // were added, so pairing the two calls is up to the callers.
            VSCAddVariableDescription(variableDescription);
        }

        public static void VSCRemoveVariableDescriptionNet(Object variableDescription)
        {
            IntPtr procAddress = VariableSelectionControlHelper.GetProcAddress(VariableSelectionControlHelper.dllHandle, "VSCRemoveVariableDescription");

            if (procAddress == IntPtr.Zero)
            {
                throw new Win32Exception();
            }

            VariableSelectionControlHelper.VSCRemoveVariableDescription VSCRemoveVariableDescription =
                (VariableSelectionControlHelper.VSCRemoveVariableDescription)Marshal.GetDelegateForFunctionPointer
                (procAddress, typeof(VariableSelectionControlHelper.VSCRemoveVariableDescription));

            VSCRemoveVariableDescription(variableDescription);
        }

        public static void RefreshVariableByNameStringListFilterObjectNet()
        {
            IntPtr procAddress = VariableSelectionControlHelper.GetProcAddress(VariableSelectionControlHelper.dllHandle, "RefreshVariableByNameStringListFilterObject");

            if (procAddress == IntPtr.Zero)
            {
                throw new Win32Exception();
            }

            VariableSelectionControlHelper.RefreshVariableByNameStringListFilterObject RefreshVariableByNameStringListFilterObject =
                (VariableSelectionControlHelper.RefreshVariableByNameStringListFilterObject)Marshal.GetDelegateForFunctionPointer
                (procAddress, typeof(VariableSelectionControlHelper.RefreshVariableByNameStringListFilterObject));

            RefreshVariableByNameStringListFilterObject();
        }

        public static void TerminateVMVariableDescriptionsNet()
        {
            IntPtr procAddress = VariableSelectionControlHelper.GetProcAddress(VariableSelectionControlHelper.dllHandle, "TerminateVMVariableDescriptions");

            if (procAddress == IntPtr.Zero)
            {
                throw new Win32Exception();
            }

            VariableSelectionControlHelper.TerminateVMVariableDescriptions TerminateVMVariableDescriptions =
                (VariableSelectionControlHelper.TerminateVMVariableDescriptions)Marshal.GetDelegateForFunctionPointer
                (procAddress, typeof(VariableSelectionControlHelper.TerminateVMVariableDescriptions));

            // This does not free the module; Terminate still has to be called to release the
            // handle.
            TerminateVMVariableDescriptions();
        }

        public static bool ReloadVariableDescriptionNet(IVDVariableDescription variableDescription, string platform)
        {
            IntPtr procAddress = VariableSelectionControlHelper.GetProcAddress(VariableSelectionControlHelper.dllHandle, "ReloadVariableDescription");

            if (procAddress == IntPtr.Zero)
            {
                throw new Win32Exception();
            }

            VariableSelectionControlHelper.ReloadVariableDescription ReloadVariableDescription =
                (VariableSelectionControlHelper.ReloadVariableDescription)Marshal.GetDelegateForFunctionPointer
                (procAddress, typeof(VariableSelectionControlHelper.ReloadVariableDescription));

            // The native result is passed straight back to the caller; the typed description
            // parameter is still marshaled as a plain IUnknown pointer.
            return ReloadVariableDescription(variableDescription, platform);
        }

        #endregion VSC Delegates

        #endregion Private Methods and Delegates

    }
}
