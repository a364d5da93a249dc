/*
 * Reports the axis point capacity of a map variable to COM automation clients as an X and Y size.
 * The internal getters read MaximumNumberOfAxisPoints from the map's X and Y axes. The public
 * IXaSize2D getters route through the STAInvoker when it requires an invoke, and otherwise call
 * the internal getters with an AutomationFlag set.
 */
using System;
using System.Runtime.InteropServices;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.Common.Automation;
using torneTec.Common.BasicVarDesc;

namespace torneTec.VariablesManagementLibrary.Automation
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IXaSize2D))]
    [ComVisible(true)]
    public class XaSize2D : IXaSize2DInternal, IXaSize2D
    {
        /// <summary>
        /// Any variable description is accepted; only one that is an IVDMap yields nonzero sizes.
        /// </summary>
        private IVDVariable varDescVariableObject;
        private STAInvoker m_STAInvoker = new STAInvoker();

        #region Constructor
        public XaSize2D(IVDVariable varDescVariable)
        {
            varDescVariableObject = varDescVariable;
        }
        #endregion

        #region IXaSize2DInternal Members

        int IXaSize2DInternal.X
        {
            get
            {
                // Stays 0 when the description is not a map, including when null was passed to the
                // constructor, since the as cast then yields null.
                int returnValue = 0;
                IVDMap varDescMap = varDescVariableObject as IVDMap;
                if (varDescMap != null)
                {
                    returnValue = varDescMap.XAxis.MaximumNumberOfAxisPoints;
                }
                return returnValue;
            }
        }

        int IXaSize2DInternal.Y
        {
            get
            {
                int returnValue = 0;
                IVDMap varDescMap = varDescVariableObject as IVDMap;
                if (varDescMap != null)
                {
                    returnValue = varDescMap.YAxis.MaximumNumberOfAxisPoints;
                }
                return returnValue;
            }
        }

        int IXaSize2D.X
        {
            [ComVisible(false)]
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Unlike the identifier and axis wrappers, these getters make no validity
                    // check, so a non-map variable reads as size 0 rather than raising
                    // COMException.
                    STAInvoker.STACallWrapper<System.Int32> wrapper =
                        (STAInvoker.STACallWrapper<System.Int32>)
                        Delegate.CreateDelegate
                          (typeof(STAInvoker.STACallWrapper<System.Int32>), this,
                           "torneTec.ToolAutomation.ControlDeskNG.IXaSize2D.get_X");
                    return m_STAInvoker.Call(wrapper);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return ((IXaSize2DInternal)this).X;
                    }
                }
            }
        }

        int IXaSize2D.Y
        {
            [ComVisible(false)]
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<System.Int32> wrapper =
                        (STAInvoker.STACallWrapper<System.Int32>)
                        Delegate.CreateDelegate
                          (typeof(STAInvoker.STACallWrapper<System.Int32>), this,
                           "torneTec.ToolAutomation.ControlDeskNG.IXaSize2D.get_Y");
                    return m_STAInvoker.Call(wrapper);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return ((IXaSize2DInternal)this).Y;
                    }
                }
            }
        }

        #endregion
    }
}
