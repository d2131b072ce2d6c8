/*
 * A field of a rendered form. GetChildren nests fields into a tree, and Instance and Value are the
 * only members callers can set.
 */
using System.Collections.Generic;

using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces.Modules
{
    public interface ITaxField
    {
        int ID { get; }
        short? Instance { get; set; }
        object Value { get; set; }
        IEnumerable<ITaxField> GetChildren { get; }
        FieldType Type { get; }
        FormFieldCode Code { get; }
        IPosition GetPosition { get; }
        string Link { get; }
    }
}
