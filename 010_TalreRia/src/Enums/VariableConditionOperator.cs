/*
 * Lists the comparison operators for a variable condition with fixed values 0 to 7, each tagged
 * with a camel-case Description string.
 */
using System.ComponentModel;

namespace TalreRia.Enums
{
    /// <summary>
    /// Function: Variable condition operator
    /// </summary>
    public enum VariableConditionOperator
    {
        /// <summary>
        /// The explicit numbers keep each value fixed even if members are reordered.
        /// </summary>
        [Description("exists")]
        Exists = 0,
        [Description("notExists")]
        NotExists = 1,
        [Description("equals")]
        Equals = 2,
        [Description("notEquals")]
        NotEquals = 3,
        [Description("less")]
        Less = 4,
        [Description("lessEqual")]
        LessEqual = 5,
        [Description("greater")]
        Greater = 6,
        [Description("greaterEqual")]
        GreaterEqual = 7
    }
}
