namespace torneTec.VariablesManagementLibrary.Automation
{
    /// <summary>
    /// In this enumeration the different variable parts are specified. This enumeration is used by export and import tool.
    /// </summary>
    public enum VariablePart
    {
        /// <summary>
        /// Lookup table axis variable. Axis is a single axis, if we have a curve, otherwise we differentiate between xaxis and yaxis
        /// </summary>
        Axis,
        // Change in the order of the values of the enumeration can break the automation interface! Please extend only.

        /// <summary>
        /// Lookup table x-axis variable
        /// </summary>
        XAxis,

        /// <summary>
        /// Lookup table y-axis variable
        /// </summary>
        YAxis,

        /// <summary>
        /// Lookup table or array function values
        /// </summary>
        FunctionValues

    }
}
