/*
 * Wraps one meta-information entry for display and editing. It translates the entry's name through
 * the managed resources and derives read-only state from a flag supplied by the caller and from
 * the entry's accessibility.
 */
using torneTec.Common.BasicVarDesc;
using torneTec.Common.VariableServices;
using torneTec.VariablesManagementLibrary.Helpers;
using torneTec.VariablesManagementLibrary.VariableServices;
using System;
using System.Reflection;
using System.Xaml;
using System.Windows.Threading;
using System.Windows;

namespace torneTec.VariablesManagementLibrary
{
    public class MetaInformationItem
    {
        private torneTec.Common.BasicVarDesc.MetaInformation metaInformation;
        /// <summary>
        /// When true, the entry is reported read-only regardless of its accessibility.
        /// </summary>
        private Boolean isReadOnly;

        public MetaInformationItem() { }

        public MetaInformationItem(torneTec.Common.BasicVarDesc.MetaInformation metaInformation, Boolean isReadOnly)
        {
            this.metaInformation = metaInformation;
            this.isReadOnly = isReadOnly;
        }

        public String Name
        {
            get
            {
                // Starts with the stored name and replaces it when a resource ID matches, so an
                // entry without a matching resource keeps its raw name.
                String r = metaInformation.Name;

                // Scans every public property of the resource class. A property named
                // X__UnmanagedID whose value, as a string, equals the entry's ID makes the sibling
                // property X supply the name; if Foo__UnmanagedID returns the same text as ID, the
                // result is the value of Foo. The loop does not stop at a match, so the last
                // matching property wins.
                foreach (var propInfo in typeof(torneTec.Common.ManagedResources.Resource).GetProperties())
                {
                    if (propInfo.Name.EndsWith("__UnmanagedID"))
                    {
                        // A null target with GetProperty reads a static property by name.
                        Object obj = typeof(torneTec.Common.ManagedResources.Resource).InvokeMember(
                            propInfo.Name,
                            System.Reflection.BindingFlags.GetProperty,
                            null,
                            null,
                            null);
                        if (obj.ToString() == metaInformation.ID.ToString())
                        {
                            String translatedNamePropName = propInfo.Name;
                            translatedNamePropName = translatedNamePropName.Replace("__UnmanagedID", "");
                            obj = typeof(torneTec.Common.ManagedResources.Resource).InvokeMember(
                                translatedNamePropName,
                                System.Reflection.BindingFlags.GetProperty,
                                null,
                                null,
                                null);
                            r = obj.ToString();
                        }
                    }
                }

                return r;
            }
            set
            {
                // Stores the raw name; a later read may still return a translated name if the ID
                // matches a resource.
                metaInformation.Name = value;
            }
        }

        public String Value
        {
            get
            {
                return metaInformation.Value.ToString();
            }
            set
            {
                metaInformation.Value = value;
            }
        }

        public Boolean IsReadOnly
        {
            get
            {
                // Defaults to read-only; that value is kept when the flag is set, when the
                // accessibility is unknown, or when reading it throws.
                Boolean r = true;

                // If this flag is set than it depends on the outside code if the item is readonly or not!
                if (!isReadOnly)
                {
                    try
                    {
                        switch (metaInformation.Accessibility)
                        {
                            case VDAccessibilityConstants.xaReadOnly:
                                r = true;
                                break;
                            case VDAccessibilityConstants.xaReadWrite:
                                r = false;
                                break;
                            // Write-only counts as editable.
                            case VDAccessibilityConstants.xaWriteOnly:
                                r = false;
                                break;
                            default:
                                r = true;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                return r;
            }
            set
            {
                // Changes only the entry's accessibility, not the flag, so when the flag is set
                // the getter still reports read-only after this is set to false.
                if (value)
                {
                    metaInformation.Accessibility = VDAccessibilityConstants.xaReadOnly;
                }
                else
                {
                    metaInformation.Accessibility = VDAccessibilityConstants.xaReadWrite;
                }
            }
        }
    }
}
