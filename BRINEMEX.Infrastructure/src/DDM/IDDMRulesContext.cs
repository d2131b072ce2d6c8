/*
 * Extends the tax context with DDM variables, added one at a time or as a collection and listed
 * back through VariablesInContext.
 */
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.DDM
{
    public interface IDDMRulesContext : ITaxContext
    {
        void AddVariable(IDDMVariable variable);

        void AddVariableCollection(IEnumerable<IDDMVariable> variables);

        IEnumerable<IDDMVariable> VariablesInContext { get; }
    }
}
