/*
 * One subscription record for a user and product: its ids, an associated Guid, and the active,
 * paid and used flags with their dates.
 */
using System;

namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface ISubscriptionData
    {
        Guid UserID { get; }
        int SubscriptionID { get; }
        short ProductID { get; }
        Guid AssociatedID { get; }
        bool Active { get; }
        bool Paid { get; }
        bool Used { get; }
        DateTime DatePaid { get; }
        DateTime DateUsed { get; }
    }
}
