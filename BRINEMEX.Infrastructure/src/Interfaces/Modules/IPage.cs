/*
 * Calculation page with an id, a settable instance and print reason byte, its fields and its form
 * types.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums.Shared;

namespace BRINEMEX.Infrastructure.Interfaces.Modules
{
    public interface IPage
    {
        string ID { get; }
        short? Instance { get; set; }
        byte PrintReason { get; set; }
        IEnumerable<IField> GetFields { get; }
        IEnumerable<FormType> GetFormTypes { get; }
    }
}
