namespace BRINEMEX.Infrastructure.DDM
{
    /// <summary>
    /// Represents a compiled set of data rules for one tax context.
    /// </summary>
    public interface IDataRules : IDDMCompoundElement, ITaxContext
    {
    }
}
