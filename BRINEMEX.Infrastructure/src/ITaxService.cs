/*
 * Describes a tax filing service read-only: its jurisdiction, name, active and unlimited flags,
 * two identifiers, and start and end dates that may be null.
 */
using System;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure
{
    /// <summary>
    /// Represents a tax filing service.
    /// </summary>
    public interface ITaxService
    {
        FilingService Jurisdiction { get; }

        string Name { get; }

        bool Active { get; }

        bool Unlimited { get; }

        DateTime? Effective { get; }

        DateTime? Ending { get; }

        string ID { get; }

        string ShortID { get; }
    }
}
