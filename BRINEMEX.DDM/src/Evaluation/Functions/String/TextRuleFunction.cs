/*
 * Base of the named text rules: it holds a fixed RuleName set at construction and declares an
 * abstract Validate that returns a ValidRuleErrorCode.
 */
using System;

namespace BRINEMEX.DDM.Evaluation.Functions.String
{
    public abstract class TextRuleFunction : IEquatable<TextRuleFunction>
    {

        public string RuleName { get; private set; }

        protected TextRuleFunction(string name)
        {
            RuleName = name;
        }

        public abstract ValidRuleErrorCode Validate(string input);

        /// <summary>
        /// Equality is by RuleName alone; a null other gives false.
        /// </summary>
        public bool Equals(TextRuleFunction other)
        => RuleName.Equals(other?.RuleName);

    }
}
