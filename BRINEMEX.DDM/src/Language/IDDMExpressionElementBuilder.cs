/*
 * Extends the element builder with a chainable setter for the expression text.
 */
using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.DDM.Language
{
    internal interface IDDMExpressionElementBuilder<T> : IDDMElementBuilder<T>, IDDMElement where T : IDDMElement
    {
        IDDMExpressionElementBuilder<T> SetExpression(string expression);
    }
}
