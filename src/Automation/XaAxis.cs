using torneTec.Common.BasicVarDesc;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;

namespace torneTec.VariablesManagementLibrary.Automation
{
    /// <summary>
    /// Base class for the axis variable automation objects.
    /// </summary>
    public abstract class XaAxis : XaBaseVariable, IXaAxisBaseInternal
    {
        /// <summary>
        /// Defines the type of the axis.
        /// </summary>
        public abstract AxisType AxisType { get; }

        /// <summary>
        /// The VarDesc axis object.
        /// </summary>
        public IVDAxis VarDescAxis { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="varDescVariable">VarDesc variable object.</param>
        public XaAxis(IVDVariable varDescVariable) : base(varDescVariable)
        {
        }

        /// <summary>
        /// Get the size of the axis.
        /// </summary>
        public int Size
        {
            get
            {
                // Returns 0 when no axis has been assigned and the wrapped variable is neither an
                // axis nor a curve.
                int size = 0;
                // An explicitly assigned VarDescAxis takes precedence over any axis taken from the
                // wrapped variable.
                if (VarDescAxis != null)
                {
                    size = VarDescAxis.MaximumNumberOfAxisPoints;
                }
                else if (VarDescVariable is IVDAxis)
                {
                    size = (VarDescVariable as IVDAxis).MaximumNumberOfAxisPoints;
                }
                else if (VarDescVariable is IVDCurve)
                {
                    // For a curve, only the X axis determines the size.
                    size = (VarDescVariable as IVDCurve).XAxis.MaximumNumberOfAxisPoints;
                }
                return size;
            }
        }
    }
}
