using System.ComponentModel;

namespace TalreRia.SMSClass
{
    public enum VariableConditionOperator
    {
        /// <summary>
        ///     The <see cref="Description" /> for this member is 'exists'.
        /// </summary>
        [Description("exists")]
        Exists = 0,
        /// <summary>
        ///     The <see cref="Description" /> for this member is 'notExists'.
        /// </summary>
        [Description("notExists")]
        NotExists = 1,
        /// <summary>
        ///     The <see cref="Description" /> for this member is 'equals'.
        /// </summary>
        [Description("equals")]
        Equals = 2,
        /// <summary>
        ///     The <see cref="Description" /> for this member is 'notEquals'.
        /// </summary>
        [Description("notEquals")]
        NotEquals = 3,
        /// <summary>
        ///     The <see cref="Description" /> for this member is 'less'.
        /// </summary>
        [Description("less")]
        Less = 4,
        /// <summary>
        ///     The <see cref="Description" /> for this member is 'lessEqual'.
        /// </summary>
        [Description("lessEqual")]
        LessEqual = 5,
        /// <summary>
        ///     The <see cref="Description" /> for this member is 'greater'.
        /// </summary>
        [Description("greater")]
        Greater = 6,
        /// <summary>
        ///     The <see cref="Description" /> for this member is 'greaterEqual'.
        /// </summary>
        [Description("greaterEqual")]
        GreaterEqual = 7
    }
}
