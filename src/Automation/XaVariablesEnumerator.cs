using torneTec.Common.Automation;
using torneTec.Common.BasicVarDesc;
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace torneTec.VariablesManagementLibrary.Automation
{
    /// <summary>
    /// Supports a simple iteration over XaVariables.
    /// </summary>    
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class XaVariablesEnumerator
        : IEnumerator
    {
        #region Private Fields

        /// <summary>
        /// Calls made off the thread staInvoker targets are re-dispatched through it, so the
        /// wrapped enumerator is only touched from that thread.
        /// </summary>
        private STAInvoker staInvoker = new STAInvoker();

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of XaVariablesEnumerator.
        /// </summary>
        /// <param name="vdVariables">Original Variables Collection</param>
        public XaVariablesEnumerator(IVDVariables vdVariables)
        {
            // The enumerator is taken once here, so items added to vdVariables afterwards follow
            // the rules of that collection's own enumerator. A null vdVariables throws at this
            // point.
            CollectionEnumerator = vdVariables.GetEnumerator();
        }

        #endregion Constructors

        #region Private Properties

        private IEnumerator CollectionEnumerator
        {
            get;
            set;
        }

        #endregion Private Properties

        #region IEnumerator Members

        /// <summary>
        /// Gets the current element in the Variables collection.
        /// </summary>
        public object Current
        {
            get
            {
                if (staInvoker.InvokeRequired)
                {
                    // Re-enters this getter on the invoker's thread, where InvokeRequired is false
                    // and the real work runs.
                    return staInvoker.Call<Object>(() => Current);
                }

                // The flag lives only for this block and is disposed even when facade creation
                // throws.
                using (new AutomationFlag(true))
                {
                    if (CollectionEnumerator == null)
                    {
                        throw new InvalidOperationException();
                    }

                    // An item that is not an IVDVariable becomes null here, and that null is
                    // passed on to CreateVariableFacade.
                    IVDVariable vdVariable = CollectionEnumerator.Current as IVDVariable;
                    return VariablesManagementLibrary.Automation.XaVariables.CreateVariableFacade(vdVariable);
                }
            }
        }

        /// <summary>
        /// Advances the enumerator to the next element of the collection.
        /// </summary>
        /// <returns>true if the enumerator was successfully advanced to the next element; 
        /// false if the enumerator has passed the end of the collection</returns>
        public bool MoveNext()
        {
            if (staInvoker.InvokeRequired)
            {
                return staInvoker.Call<bool>(MoveNext);
            }

            using (new AutomationFlag(true))
            {
                bool result = false;
                // With no underlying enumerator, the collection reads as empty instead of throwing
                // as Current does.
                if (CollectionEnumerator != null)
                {
                    result = CollectionEnumerator.MoveNext();
                }

                return result;
            }
        }

        /// <summary>
        /// Sets the enumerator to its initial position, which is before the first element in the collection.
        /// </summary>
        public void Reset()
        {
            if (staInvoker.InvokeRequired)
            {
                staInvoker.Call(Reset);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (CollectionEnumerator != null)
                {
                    CollectionEnumerator.Reset();
                }
            }
        }

        #endregion IEnumerator Members
    }
}
