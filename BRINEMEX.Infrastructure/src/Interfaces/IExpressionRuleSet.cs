using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces {

    /// <summary>
    /// Is a collection of expressions, and is common in data rules
    /// </summary>
    public interface IExpressionRuleSet {
        /// <summary>
        /// Unique identifier for this ruleset
        /// </summary>
        /// <value>The identifier.</value>
        string ID { get; }

        /// <summary>
        /// Gets the expressions associated with this ruleset
        /// </summary>
        /// <value>The expressions.</value>
        IEnumerable<IExpression> Expressions { get; }
    }
}
