/*
 * Text rule returned for unknown rule names; it keeps the requested name, and Validate always
 * reports RuleNotImplemented whatever the input.
 */
namespace BRINEMEX.DDM.Evaluation.Functions.String
{
    internal class TextRuleNotImplemented : TextRuleFunction
    {
        internal TextRuleNotImplemented(string ruleName) : base(ruleName) { }

        public override ValidRuleErrorCode Validate(string input)
        {
            return ValidRuleErrorCode.RuleNotImplemented;
        }


    }
}
