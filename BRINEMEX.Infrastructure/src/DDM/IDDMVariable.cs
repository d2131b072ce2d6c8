/*
 * Defines a named, typed variable whose value comes from evaluating it against an evaluation
 * context. A builder sets the identifier, the return type and the evaluator delegate, then calls
 * Build.
 */
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Misc;

namespace BRINEMEX.Infrastructure.DDM
{
    public interface IDDMVariable : ICloneable_<IDDMVariable>
    {
        string Identifier { get; }

        DDMExpressionReturnType VariableType { get; }

        object Evaluate(IDDMEvaluationContext context);
    }

    public interface IDDMVariableBuilder
    {
        IDDMVariableBuilder SetIdentifier(string identifier);

        IDDMVariableBuilder SetVariableType(DDMExpressionReturnType type);

        IDDMVariableBuilder SetEvaluator(System.Func<IDDMEvaluationContext, object> evaluator);

        IDDMVariable Build();
    }
}
