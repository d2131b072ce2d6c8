using System;

namespace BRINEMEX.Infrastructure.DDM
{
    public enum DDMExpressionReturnType
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        GeneralNumber = Number,
        Number = 0,
        Numeric = Number,
        String,
        Boolean,
        /// <summary>
        /// Explicit numbers leave 4 unused. Any new member must not take 3, 5 or 6.
        /// </summary>
        Collection = 3, //extended
        NodeSet = Collection,
        Any = 5, //when all possible types are merged back
        Error = 6,
        // Names the other parts use that this list lacked (new values).
        Unknown = 7,
    }

    /// <summary>
    /// Represents a fully parsed DDM expression.
    /// </summary>
    public interface IDDMExpression : Interfaces.Misc.ICloneable_<IDDMExpression>
    {
        /// <summary>
        /// Gets the expression being evaluated.
        /// </summary>
        string Expression { get; }

        /// <summary>
        /// Gets the expected return value.
        /// </summary>
        DDMExpressionReturnType ReturnType { get; }

        /// <summary>
        /// Performs the evaluation of this expression
        /// </summary>
        /// <param name="context">Context in which to perform the evaluation</param>
        /// <returns>The result of same type as defined in #ReturnType property, or #ExpressionError</returns>
        object Evaluate(IDDMEvaluationContext context);
    }
}
