/*
 * A form, table and cell location that collects the field targets added through AddFieldTarget.
 */
namespace BRINEMEX.Infrastructure.Interfaces {

    using System.Collections.Generic;

    public interface IFieldSource {
        IEnumerable<IFieldTarget> Targets { get; }

        void AddFieldTarget(IFieldTarget fieldTarget);

        string FormId { get; }
        string TableId { get; }
        string CellId { get; }
    }
}
