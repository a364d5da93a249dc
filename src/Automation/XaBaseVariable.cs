using torneTec.Common.BasicVarDesc;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.Common.InterfaceDefinitions.VariableDescriptionInterfaces;
using torneTec.Common.LicenseSet;
using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using torneTec.ValueStoreKernelLib3;
using torneTec.VariablesManagementLibrary.Helpers;
using torneTec.VariablesManagementLibrary.Properties;
using torneTec.VOCOORDINAOTRLib;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace torneTec.VariablesManagementLibrary.Automation
{
    /// <summary>
    /// The general representation of a variable in a variable management script. 
    /// </summary>
    /// <seealso cref="torneTec.ToolAutomation.ControlDeskNG.Internal.IXaVariableBaseInternal" />
    public abstract class XaBaseVariable : IXaVariableBaseInternal
    {
        /// <summary>
        /// The property for the VarDesc variable of this variable.
        /// </summary>
        protected IVDVariable VarDescVariable { get; private set; }

        /// <summary>
        /// The magic number applied to pass the ControlDesk internal check for some features.
        /// </summary>
        private const int PermissionMagic = 1234;

        /// <summary>
        /// The permission flag used when requesting device access and querying the device state.
        /// </summary>
        private const int ReadPermissionFlag = 3;

        /// <summary>
        /// The input mode used for reading and writing variables.
        /// </summary>
        private const int ConvertedSelectedInputMode = 4;

        /// <summary>
        /// The result code of a successful read or write.
        /// </summary>
        private const int ReadWriteResultOk = 0;

        /// <summary>
        /// The write flag used for writing calculated variables.
        /// </summary>
        private const int WriteByAllFlag = 4096;

        /// <summary>
        /// The result bits set if a written value is out of range.
        /// </summary>
        private const int ValueOutOfRangeRejectMask = 255;

        /// <summary>
        /// The result bit set if written array values are not monotonic.
        /// </summary>
        private const int ArrayValuesNonMonotonicRejectBit = 16384;

        /// <summary>
        /// The identifier of the memory image compared with the active one.
        /// </summary>
        private const int ActiveMemoryImageIdent = 0;

        /// <summary>
        /// The device state for online mode.
        /// </summary>
        private const int DeviceStateOnline = 256;

        /// <summary>
        /// The device state for online calibration mode.
        /// </summary>
        private const int DeviceStateOnlineCalibration = 512;

        /// <summary> 
        /// The flag indicating whether the license for the relevant function has been checked at least once.  
        /// </summary>  
        private bool licenseAvailable;

        /// <summary> 
        /// The flag indicating whether the variable is a calculated one.  
        /// </summary>  
        private bool calculatedVariable;

        /// <summary> 
        /// The signal value for the variable if and only if the variable is a calculated one.  
        /// </summary> 
        private _SimpleSignalValue simpleSignalValue;

        /// <summary>
        /// The property for the signal value object of this variable.
        /// </summary>
        protected _SimpleSignalValue SimpleSignalValue
        {
            // Resolved lazily and cached once found. Every variable set of the same device is
            // searched, so a later match overwrites an earlier one. If nothing is found the field
            // stays null, the search repeats on the next access, and callers that dereference the
            // result fail.
            get
            {
                if (simpleSignalValue == null)
                {
                    _VariableObjectCoordinator variableObjectCoordinator = ReadServices.VariableObjectCoordinator;
                    _VariableSets variableSets = variableObjectCoordinator.VariableSets as _VariableSets;
                    if (variableSets != null)
                    {
                        foreach (_VariableSet variableSet in variableSets)
                        {
                            if (variableSet.DeviceName == DeviceName)
                            {
                                _VariableObject variableObject = variableSet.GetVariableObject(VarDescVariable.UniqueName) as _VariableObject;
                                if (variableObject != null)
                                {
                                    simpleSignalValue = variableObject.CalibrationObject as _SimpleSignalValue;
                                }
                            }
                        }
                    }
                }

                return simpleSignalValue;
            }

            set
            {
                simpleSignalValue = value;
            }
        }

        /// <summary>
        /// The variable must not be null, since its type is read here. Whether it is calculated is
        /// decided once and selects the signal-value path over the modify-handler path for every
        /// read and write.
        /// </summary>
        public XaBaseVariable(IVDVariable varDescVariable)
        {
            VarDescVariable = varDescVariable;
            licenseAvailable = false;
            switch (VarDescVariable.Type)
            {
                case VDVariableTypeConstants.sd_VTC_Calculated:
                    calculatedVariable = true;
                    break;
                default:
                    calculatedVariable = false;
                    break;
            }
        }

        /// <summary>
        /// Reads the value of this variable and returns it in converted (physical) representation.
        /// </summary>
        /// <returns>The converted value, as a <see cref="IValueStore"/> object.</returns>
        public IValueStore ReadConvertedValue()
        {
            EnsureLicenseIsValid(); // test read mode permission
            IValueStore valueStore;
            // Calculated variables are read from the signal value; all others go through the
            // modify handler, which is a device round trip on every call.
            if (calculatedVariable)
            {
                valueStore = SimpleSignalValue.CurrentValueConv as IValueStore;
            }
            else
            {
                _VariableRWItem readWriteItem = ReadValueModifyHandler();
                valueStore = readWriteItem.ConvertedValue as IValueStore;
            }

            return valueStore;
        }

        /// <summary>
        /// Handles the reading of a variable.
        /// </summary>
        /// <returns>The completed <see cref="_VariableRWItem"/>.</returns>
        /// <exception cref="COMException">Thrown if the handling failed; 
        /// contains the detailed description.</exception>
        private _VariableRWItem ReadValueModifyHandler()
        {
            // Looked up on every call; a device without the calibration interface ends the read
            // before any permission is requested.
            IDeviceCalibration4 deviceCalibration = ReadServices.DeviceCoordinator.QueryDeviceInterface(DeviceName) as IDeviceCalibration4;
            if (deviceCalibration == null)
            {
                string msg = string.Format(Resources.ToolautomationErrorGettingDevice, UniqueName, DeviceName);
                throw new COMException(msg);
            }

            int readWriteResult;
            // The item reference is kept because the handler fills it in place; only the wrapping
            // array is passed by ref.
            _VariableRWItem readWriteItem = new VariableRWItem();
            readWriteItem.Variable = VarDescVariable;
            object readWriteItemAsArray = new object[] { readWriteItem };
            // Permission is requested right before the read and returned in the finally block, so
            // a throwing read does not leave it held. The result code is checked only after the
            // permission has been returned.
            deviceCalibration.RequestPermission(ReadPermissionFlag, PermissionMagic);
            try
            {
                ReadServices.ModifyHandler.ReadParameterSet(DeviceName,
                                                            ConvertedSelectedInputMode,
                                                            ref readWriteItemAsArray,
                                                            out readWriteResult,
                                                            1);
            }
            finally
            {
                deviceCalibration.ReturnPermission(ReadPermissionFlag, PermissionMagic);
            }

            if (readWriteResult != ReadWriteResultOk)
            {
                string msg = string.Format(Resources.ToolautomationErrorReadingValue, UniqueName, DeviceName);
                throw new COMException(msg);
            }

            return readWriteItem;
        }

        /// <summary>
        /// A property for the device name of the variable.
        /// </summary>
        private string DeviceName
        {
            // The first device-info entry in the variable description's user data names the
            // device; without one the name is empty. It is computed anew on every access.
            get
            {
                string deviceName = string.Empty;
                IVDUserData userData = VarDescVariable.VariableDescription as IVDUserData;
                if (userData != null)
                {
                    foreach (object obj in userData.DataObjects)
                    {
                        IVDDeviceInfo deviceInfo = obj as IVDDeviceInfo;
                        if (deviceInfo != null)
                        {
                            deviceName = deviceInfo.Name;
                            break;
                        }
                    }
                }

                return deviceName;
            }
        }

        /// <summary>
        /// Reads the value of this variable and returns it in source (unconverted) representation.
        /// </summary>
        /// <returns>The source value, as a <see cref="IValueStore"/> object.</returns>
        public IValueStore ReadSourceValue()
        {
            EnsureLicenseIsValid(); // test read mode permission
            IValueStore valueStore;
            if (calculatedVariable)
            {
                valueStore = SimpleSignalValue.CurrentValueSrc as IValueStore;
            }
            else
            {
                _VariableRWItem readWriteItem = ReadValueModifyHandler();
                valueStore = readWriteItem.SourceValue as IValueStore;
            }

            return valueStore;
        }

        /// <summary>
        /// Writes the value of this variable in converted (physical) representation.
        /// </summary>
        /// <param name="newValue">The converted value, as a <see cref="IValueStore"/> object.</param>
        public void WriteConvertedValue(IValueStore newValue)
        {
            EnsureLicenseIsValid(); // test write mode permission
            if (calculatedVariable)
            {
                // The catch also takes the COMException thrown for a non-zero result. Every
                // failure, including a missing signal value, therefore surfaces as the same
                // generic write error, without the inner exception.
                try
                {
                    object Error;
                    int res = SimpleSignalValue.WriteCurrentValueConv(newValue, WriteByAllFlag, out Error);
                    if (res != ReadWriteResultOk)
                    {
                        string msg = string.Format(Resources.ToolautomationErrorWritingValue, UniqueName, DeviceName);
                        throw new COMException(msg);
                    }
                }
                catch (Exception)
                {
                    string msg = string.Format(Resources.ToolautomationErrorWritingValue, UniqueName, DeviceName);
                    throw new COMException(msg);
                }
            }
            else
            {
                _VariableRWItem readWriteItem = new VariableRWItem();
                readWriteItem.ConvertedValue = newValue;
                WriteValueModifyHandler(readWriteItem);
            }
        }

        /// <summary>
        /// Writes the value of this variable in source (unconverted) representation.
        /// </summary>
        /// <param name="newValue">The source value, as a <see cref="IValueStore"/> object.</param>
        public void WriteSourceValue(IValueStore newValue)
        {
            EnsureLicenseIsValid(); // test write mode permission
            if (calculatedVariable)
            {
                // As in WriteConvertedValue, any failure here, including a non-zero result,
                // becomes the generic write error.
                try
                {
                    object Error;
                    int res = SimpleSignalValue.WriteCurrentValueSrc(newValue, WriteByAllFlag, out Error);
                    if (res != ReadWriteResultOk)
                    {
                        string msg = string.Format(Resources.ToolautomationErrorWritingValue, UniqueName, DeviceName);
                        throw new COMException(msg);
                    }
                }
                catch (Exception)
                {
                    string msg = string.Format(Resources.ToolautomationErrorWritingValue, UniqueName, DeviceName);
                    throw new COMException(msg);
                }
            }
            else
            {
                _VariableRWItem readWriteItem = new VariableRWItem();
                readWriteItem.SourceValue = newValue;
                WriteValueModifyHandler(readWriteItem);
            }
        }

        /// <summary>
        /// Handles the writing of a variable.
        /// </summary>
        /// <param name="readWriteItem">An object of type <see cref="_VariableRWItem"/> containing information about which of the two variable attributes to rewrite.</param>
        /// <exception cref="COMException">Thrown if the handling failed; 
        /// contains the detailed description.</exception>
        private void WriteValueModifyHandler(_VariableRWItem readWriteItem)
        {
            IDeviceCalibration4 deviceCalibration = ReadServices.DeviceCoordinator.QueryDeviceInterface(DeviceName) as IDeviceCalibration4;
            if (deviceCalibration == null)
            {
                string msg = string.Format(Resources.ToolautomationErrorGettingDevice, UniqueName, DeviceName);
                throw new COMException(msg);
            }

            int writeResult = 0;
            readWriteItem.Variable = VarDescVariable;
            object readWriteItemAsArray = new object[] { readWriteItem };
            // Same permission pair as for reading. The catch below takes every exception, so
            // ReturnPermission further down is always reached even though it is not in a finally
            // block.
            deviceCalibration.RequestPermission(ReadPermissionFlag, PermissionMagic);
            try
            {
                ReadServices.ModifyHandler.WriteByVariables(DeviceName,
                                                            ConvertedSelectedInputMode,
                                                            ref readWriteItemAsArray,
                                                            out writeResult);
            }
            catch (Exception)
            {
                // Error reporting via 'writeResult' instead: a failed write, not a rejected value.
                writeResult = ~(ValueOutOfRangeRejectMask | ArrayValuesNonMonotonicRejectBit);
            }

            deviceCalibration.ReturnPermission(ReadPermissionFlag, PermissionMagic);

            // Order matters: the range bits are tested first, then the monotony bit, then any
            // other non-zero result. A result of 16385 reports the limits message, and 16384 alone
            // reports monotony. The value set in the catch clears both, so it falls through to the
            // generic message.
            if ((writeResult & ValueOutOfRangeRejectMask) != 0)
            {
                string msg = string.Format(Resources.ToolautomationErrorWritingValueLimits, UniqueName, DeviceName);
                throw new COMException(msg);
            }

            if ((writeResult & ArrayValuesNonMonotonicRejectBit) != 0)
            {
                string msg = string.Format(Resources.ToolautomationErrorWritingValueMonotony, UniqueName, DeviceName);
                throw new COMException(msg);
            }

            if (writeResult != ReadWriteResultOk)
            {
                string msg = string.Format(Resources.ToolautomationErrorWritingValue, UniqueName, DeviceName);
                throw new COMException(msg);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the variable information is valid.
        /// </summary>
        /// <value>
        /// true if valid, false if not.
        /// </value>
        protected bool IsValid
        {
            get { return (VarDescVariable != null) && (VarDescVariable.VariableDescription != null); }
        }

        /// <summary>
        /// Gets the variable's unique name.
        /// </summary>
        /// <value>
        /// The variable's unique name.
        /// </value>
        public string UniqueName
        {
            get { return VarDescVariable.UniqueName; }
        }

        /// <summary>
        /// Gets a value indicating whether this variable can be written.  A false value means at least one of the writing functions will give a COM exception.
        /// </summary>
        /// <value>
        ///   true if this variable can be written, false if not.
        /// </value>
        public bool IsWritable
        {
            // Curves and maps are judged only by the accessibility of their axes, and a failed
            // cast to the curve or map interface gives false. A type that Type does not map makes
            // this property throw as well.
            get
            {
                bool isWritable = false;
                switch (Type)
                {
                    case ToolAutomation.ControlDeskNG.VariableType.sd_TAVT_Curve:
                        IVDCurve curve = VarDescVariable as IVDCurve;
                        if (curve != null)
                        {
                            isWritable = !(curve.XAxis.Accessibility == VDAccessibilityConstants.sd_VAC_ReadOnly);
                        }
                        break;
                    case ToolAutomation.ControlDeskNG.VariableType.sd_TAVT_Map:
                        IVDMap map = VarDescVariable as IVDMap;
                        if (map != null)
                        {
                            isWritable = !((map.XAxis.Accessibility == VDAccessibilityConstants.sd_VAC_ReadOnly) ||
                                           (map.YAxis.Accessibility == VDAccessibilityConstants.sd_VAC_ReadOnly));
                        }
                        break;
                    default:
                        isWritable = !(VarDescVariable.Accessibility == VDAccessibilityConstants.sd_VAC_ReadOnly);
                        break;
                }

                return isWritable;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this variable can be read.  A false value means at least one of the reading functions will give a COM exception.
        /// </summary>
        /// <value>
        ///   true if this variable this variable can be read, false if not.
        /// </value>
        public bool IsReadable
        {
            // Mirrors IsWritable, with write-only in place of read-only.
            get
            {
                bool isReadable = false;
                switch (Type)
                {
                    case ToolAutomation.ControlDeskNG.VariableType.sd_TAVT_Curve:
                        IVDCurve curve = VarDescVariable as IVDCurve;
                        if (curve != null)
                        {
                            isReadable = !(curve.XAxis.Accessibility == VDAccessibilityConstants.sd_VAC_WriteOnly);
                        }
                        break;
                    case ToolAutomation.ControlDeskNG.VariableType.sd_TAVT_Map:
                        IVDMap map = VarDescVariable as IVDMap;
                        if (map != null)
                        {
                            isReadable = !((map.XAxis.Accessibility == VDAccessibilityConstants.sd_VAC_WriteOnly) ||
                                           (map.YAxis.Accessibility == VDAccessibilityConstants.sd_VAC_WriteOnly));
                        }
                        break;
                    default:
                        isReadable = !(VarDescVariable.Accessibility == VDAccessibilityConstants.sd_VAC_WriteOnly);
                        break;
                }

                return isReadable;
            }
        }

        /// <summary>
        /// The property for the type of the variable.
        /// </summary>
        public ToolAutomation.ControlDeskNG.VariableType Type
        {
            get
            {
                ToolAutomation.ControlDeskNG.VariableType type;
                // Every array kind maps to the arbitrary-array type, and the generic kind maps to
                // the scalar curve. Any other kind throws NotImplementedException, which also
                // reaches IsReadable, IsWritable and the value getters and setters through them.
                switch (VarDescVariable.Type)
                {
                    case VDVariableTypeConstants.sd_VTC_Logical:
                        type = ToolAutomation.ControlDeskNG.VariableType.sd_TAVT_Logical;
                        break;
                    case VDVariableTypeConstants.sd_VTC_Text:
                        type = ToolAutomation.ControlDeskNG.VariableType.sd_TAVT_Text;
                        break;
                    case VDVariableTypeConstants.sd_VTC_Calculated:
                        type = ToolAutomation.ControlDeskNG.VariableType.sd_TAVT_CalculatedVariable;
                        break;
                    case VDVariableTypeConstants.sd_VTC_Value:
                        type = ToolAutomation.ControlDeskNG.VariableType.sd_TAVT_Value;
                        break;
                    case VDVariableTypeConstants.sd_VTC_Array:
                    case VDVariableTypeConstants.sd_VTC_StaticArray:
                    case VDVariableTypeConstants.sd_VTC_DynamicArray:
                    case VDVariableTypeConstants.sd_VTC_ArbitraryArray:
                        type = ToolAutomation.ControlDeskNG.VariableType.sd_TAVT_ArbitraryArray;
                        break;
                    case VDVariableTypeConstants.sd_VTC_String:
                        type = ToolAutomation.ControlDeskNG.VariableType.sd_TAVT_String;
                        break;
                    case VDVariableTypeConstants.sd_VTC_Map:
                        type = ToolAutomation.ControlDeskNG.VariableType.sd_TAVT_Map;
                        break;
                    case VDVariableTypeConstants.sd_VTC_Generic:
                        type = ToolAutomation.ControlDeskNG.VariableType.sd_TAVT_ScalarCurve;
                        break;
                    case VDVariableTypeConstants.sd_VTC_Curve:
                        type = ToolAutomation.ControlDeskNG.VariableType.sd_TAVT_Curve;
                        break;
                    default:
                        throw new NotImplementedException();
                }

                return type;
            }
        }

        /// <summary>
        /// Ensures that the variable is writable; an exception is thrown if this not the case.
        /// </summary>
        /// <exception cref="ServiceException">
        /// Thrown if the variable is not writable or the device is in read reference page mode; 
        /// contains the detailed description.
        /// </exception>
        protected void EnsureIsWritable()
        {
            if (!IsWritable)
            {
                throw new ServiceException(Resources.ToolautomationErrorVariableNotWritable);
            }

            // When the device has no calibration interface the page check is skipped and the write
            // is allowed.
            IDeviceCalibration4 deviceCalibration = ReadServices.DeviceCoordinator.QueryDeviceInterface(DeviceName) as IDeviceCalibration4;
            if (deviceCalibration != null)
            {
                int workingPage;
                deviceCalibration.GetActiveMemoryImage(out workingPage);
                int readPage;
                deviceCalibration.GetMemoryImageId(ActiveMemoryImageIdent, out readPage);

                // A value of -1 on either side skips the check. Otherwise, equal identifiers mean
                // the active image is the one returned for ident 0, and writing is refused.
                if (workingPage != -1 && readPage != -1 && workingPage == readPage)
                    // This instruction below is necessary as on some system it is possible to write on a reference variable.
                {
                    throw new ServiceException(Resources.ToolautomationErrorRefPageNotWritable);
                }
            }
        }

        /// <summary>
        /// Checks if the variable is readable; an exception is thrown if this not the case.
        /// </summary>
        /// <exception cref="ServiceException">Thrown if the variable is not readable; 
        /// contains the detailed description.
        /// </exception>
        protected void EnsureIsReadable()
        {
            if (!IsReadable)
            {
                throw new ServiceException(Resources.ToolautomationErrorVariableNotReadable);
            }
        }

        /// <summary>
        /// Ensures that the converted value store object for this variable has a representative handle available.
        /// </summary>
        /// <returns>The created converted value store object handler.</returns>
        /// <exception cref="ServiceException">Thrown if the converted value store cannot be created; 
        /// contains the detailed description.
        /// </exception>
        protected IValueStore CreateAndConfigureConvertedValueStoreObject()
        {
            IValueStore valueStore;
            _ModifyHandler modifyHandler = ReadServices.ModifyHandler;
            // The converted store reserves string space and the source store does not; otherwise
            // both are created with the same arguments.
            int reserveSpaceForStrings = 5;
            object valueStoreObj;
            modifyHandler.CreateAndConfigureVS(VarDescVariable, 1, out valueStoreObj, reserveSpaceForStrings, 1);
            valueStore = valueStoreObj as IValueStore;
            if (valueStore == null)
            {
                throw new ServiceException(Resources.ToolautomationErrorCreatingValueStore);
            }

            return valueStore;
        }

        /// <summary>
        /// Ensures that the source value store object for this variable has a representative handle available.
        /// </summary>
        /// <returns>The created converted value store object handler.</returns>
        /// <exception cref="ServiceException">Thrown if the source value store cannot be created; 
        /// contains the detailed description.
        /// </exception>
        protected IValueStore CreateAndConfigureSourceValueStoreObject()
        {
            IValueStore valueStore;
            _ModifyHandler modifyHandler = ReadServices.ModifyHandler;
            object valueStoreObj;
            modifyHandler.CreateAndConfigureVS(VarDescVariable, 1, out valueStoreObj, 0, 1);
            valueStore = valueStoreObj as IValueStore;
            if (valueStore == null)
            {
                throw new ServiceException(Resources.ToolautomationErrorCreatingValueStore);
            }

            return valueStore;
        }

        /// <summary>
        /// Ensures that the device of this variable is online.
        /// </summary>
        /// <exception cref="ServiceException">Thrown if the device is not online; 
        /// contains the detailed description.
        /// </exception>
        protected void EnsureIsOnline()
        {
            // Read once, so the device lookup and the error message use the same name.
            string deviceName = DeviceName;
            IDeviceCalibration4 deviceCalibration = ReadServices.DeviceCoordinator.QueryDeviceInterface(deviceName) as IDeviceCalibration4;
            if (deviceCalibration == null)
            {
                string msg = string.Format(Resources.ToolautomationErrorGettingDevice, UniqueName, deviceName);
                throw new COMException(msg);
            }

            IDeviceState deviceState = deviceCalibration as IDeviceState;
            object state = null;
            // Without the device-state interface, or when no state is returned, the check passes.
            // The state is unboxed as an int, so a state of another boxed type throws.
            if (deviceState != null)
            {
                deviceState.GetState(ReadPermissionFlag, out state);
            }

            if ((state != null) && ((int)state != DeviceStateOnline) &&
                ((int)state != DeviceStateOnlineCalibration))
            {
                throw new ServiceException(Resources.ToolautomationErrorNotOnlineMode);
            }
        }

        /// <summary>
        /// Ensures that an appropriate license is available for the action to the shell and device driver.
        /// </summary>
        /// <exception cref="ServiceException">Thrown if the permission is not available.
        /// contains the detailed description.
        /// </exception>
        protected void EnsureLicenseIsValid()
        {
            // Only a successful check is cached; after a failure the license is queried again on
            // every call.
            if (!licenseAvailable)
            {
                ILicenseSetFactory licenseSetFactory = ReadServices.LicenseSetFactory;
                ILicenseSet licenseSet = licenseSetFactory.Create();
                ILicenseInformations licenseInformations = licenseSet.Informations;
                licenseInformations.AddContainer("VariablesManagement.ReadWrite");
                licenseAvailable = licenseSet.IsAvailable();

                if (!licenseAvailable)
                {
                    throw new ServiceException(Resources.ToolautomationErrorLicenseNotFound);
                }
            }
        }

        /// <summary>
        /// Gets an object identifying this variable within its project and calibratable device hierarchy.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public IXaVariableIdentifierInternal Identifier
        {
            get
            {
                // A new identifier object is returned on each access.
                return new XaVariableIdentifier(VarDescVariable);
            }
        }

        /// <summary>
        /// Gets or sets the variable's calibratable device value in converted form.
        /// </summary>
        /// <value>
        /// The converted value depends on the variable type.
        /// </value>
        public virtual object ValueConverted
        {
            get
            {
                // Readability is checked before the device read; the license check happens inside
                // the read.
                EnsureIsReadable();
                object value = ReadConvertedValue().Value;
                string stringValue;

                switch (VarDescVariable.Type)
                {
                    case VDVariableTypeConstants.sd_VTC_String:
                        // Each element is taken as a character code, so {72, 105} becomes "Hi". A
                        // non-array value gives an empty string.
                        StringBuilder localValue = new StringBuilder();
                        Array arrayValues = value as Array;
                        if (arrayValues != null)
                        {
                            foreach (object valueToConvert in arrayValues)
                            {
                                int valueAsInt = System.Convert.ToInt32(valueToConvert);
                                char valueAsChar = System.Convert.ToChar(valueAsInt);
                                localValue.Append(valueAsChar);
                            }
                        }
                        stringValue = System.Convert.ToString(localValue);
                        value = stringValue;
                        break;
                    case VDVariableTypeConstants.sd_VTC_Value:
                        // Runs after the read, so the read is attempted before an offline device
                        // is rejected.
                        EnsureIsOnline(); // data at reference address not available if online or online calibration not active
                        break;
                    case VDVariableTypeConstants.sd_VTC_Array:
                        Array valuesArray = value as Array;
                        if (valuesArray != null)
                        {
                            // Unwrapped only when the first element is itself an array: a nested
                            // store value yields that inner array, and a flat one is returned as
                            // read.
                            Array innerValuesArray = valuesArray.GetValue(0) as Array;
                            if (innerValuesArray != null)
                            {
                                value = ArrayItem(0, value);
                            }
                        }
                        break;
                }

                return value;
            }

            set
            {
                // These checks come before the store is created, so a refused write touches
                // neither the store nor the device.
                EnsureIsWritable();
                if (VarDescVariable.Type == VDVariableTypeConstants.sd_VTC_Value)
                {
                    EnsureIsOnline(); // data at reference address not writable if online or online calibration not active
                }

                IValueStore valueStore = CreateAndConfigureConvertedValueStoreObject();
                try
                {
                    switch (VarDescVariable.Type)
                    {
                        case VDVariableTypeConstants.sd_VTC_String:
                            // The string is stored as its character codes in doubles, so "Hi"
                            // becomes {72.0, 105.0}.
                            string stringValue = value as string;
                            if (stringValue != null)
                            {
                                int len = stringValue.Length;
                                double[] valuesToBeCreated = new double[len];
                                int i = 0;
                                foreach (char charValue in stringValue)
                                {
                                    int valueAsInt = System.Convert.ToInt32(charValue);
                                    double valueAsDouble = System.Convert.ToDouble(valueAsInt);
                                    valuesToBeCreated[i] = valueAsDouble;
                                    i++;
                                }

                                valueStore.Value = valuesToBeCreated;
                            }

                            break;
                        case VDVariableTypeConstants.sd_VTC_Array:
                        case VDVariableTypeConstants.sd_VTC_StaticArray:
                        case VDVariableTypeConstants.sd_VTC_DynamicArray:
                            // workaround for bug in CD-32237 (CD 4.4). 
                            // If a vector with line or column breaks is to be written to ControlDesk it has doesnt have to be encapsulated as the VatiableValue is then created from the VavriableValue with addtional dimension.
                            Array vsValue = valueStore.Value as Array;
                            Array valueAsArray = value as Array;
                            // The store's own array receives the input array in slot 0 and its
                            // length in slot 1; for example, a 3-element input gives {input, 3}.
                            // This needs a store array of at least two slots. If either side is
                            // not an array, the value is assigned directly.
                            if ((vsValue != null) && (valueAsArray != null))
                            {
                                vsValue.SetValue(value, 0);
                                vsValue.SetValue(valueAsArray.Length, 1);
                                valueStore.Value = vsValue;
                            }
                            else
                            {
                                valueStore.Value = value;
                            }

                            break;
                        default:
                            valueStore.Value = value;
                            break;
                    }
                }
                catch (Exception)
                {
                    // Any failure while filling the store is reported as a wrong data type, and
                    // nothing is written.
                    throw new ServiceException(Resources.ToolautomationErrorWrongDataType);
                }

                WriteConvertedValue(valueStore);
            }
        }

        /// <summary>
        /// Gets or sets the variable's calibratable device value in source form.  
        /// </summary>
        /// <value>
        /// The converted value depends on the variable type.
        /// </value>
        public virtual object ValueSource
        {
            get
            {
                EnsureIsReadable();
                object value = ReadSourceValue().Value;

                // Unlike ValueConverted, no string conversion is done here; strings come back as
                // the raw store value.
                switch (VarDescVariable.Type)
                {
                    case VDVariableTypeConstants.sd_VTC_Value:
                        EnsureIsOnline(); // data at reference address not available if online or online calibration not active
                        break;
                    case VDVariableTypeConstants.sd_VTC_Array:
                        Array valuesArray = value as Array;
                        if (valuesArray != null)
                        {
                            Array innerValuesArray = valuesArray.GetValue(0) as Array;
                            if (innerValuesArray != null)
                            {
                                value = ArrayItem(0, value);
                            }
                        }
                        break;
                }

                return value;
            }

            set
            {
                EnsureIsWritable();
                if (VarDescVariable.Type == VDVariableTypeConstants.sd_VTC_Value)
                {
                    EnsureIsOnline(); // data at reference address not writable if online or online calibration not active
                }

                IValueStore valueStore = CreateAndConfigureSourceValueStoreObject();
                try
                {
                    switch (VarDescVariable.Type)
                    {
                        // Only the plain array kind is wrapped here; static and dynamic arrays
                        // take the default assignment, unlike in ValueConverted.
                        case VDVariableTypeConstants.sd_VTC_Array:
                            // workaround for bug in CD-32237 (CD 4.4). 
                            // If a vector with line or column breaks is to be written to ControlDesk it has doesnt have to be encapsulated as the VatiableValue is then created from the VavriableValue with addtional dimension.
                            Array vsValue = valueStore.Value as Array;
                            Array valueAsArray = value as Array;
                            if ((vsValue != null) && (valueAsArray != null))
                            {
                                vsValue.SetValue(value, 0);
                                vsValue.SetValue(valueAsArray.Length, 1);
                                valueStore.Value = vsValue;
                            }
                            else
                            {
                                valueStore.Value = value;
                            }

                            break;
                        default:
                            valueStore.Value = value;
                            break;
                    }
                }
                catch (Exception)
                {
                    throw new ServiceException(Resources.ToolautomationErrorWrongDataType);
                }

                WriteSourceValue(valueStore);
            }
        }

        /// <summary>
        /// Returns the value of the variable. If the value is a Array it will
        /// return the first item of the Array.
        /// ex: if x.ValueConverted() return (63, 64), it will return 63.
        /// </summary>
        /// <param name="index">The Array index in the Array.</param>
        /// <param name="value">The values of a variable.</param>
        protected object ArrayItem(int index, object value)
        {
            // A null element returns the whole value unchanged. The index must lie within a
            // one-dimensional array, otherwise GetValue throws.
            Array arrayValues = value as Array;
            if (arrayValues != null)
            {
                object arrayValue = arrayValues.GetValue(index);
                if (arrayValue != null)
                {
                    value = arrayValue;
                }
            }

            return value;
        }

        /// <summary>
        /// If value is not a Array, it will return a Array where the
        /// value is stored at the index 0.
        /// </summary>
        /// <param name="value">The Converted or Source value.</param>
        protected void ConvertToArray(ref object value)
        {
            // A null value is also wrapped, becoming a one-element array that holds null.
            Array arrayValue = value as Array;
            if (arrayValue == null)
            {
                value = new object[] { value };
            }
        }
    }
}
