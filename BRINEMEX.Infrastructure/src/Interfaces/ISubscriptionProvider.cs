/*
 * Counts the available, net-filed and used returns for a user's filing. It also checks, registers
 * and reports subscription usage for an applicant identified by name, date and ident strings.
 */
using System;
using System.Reflection;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface ISubscriptionProvider
    {
        int NumberOfReturnsAvailable(Guid userID, Guid filingID, bool isFree, byte? rank = null);
        int NumberOfNetfiledReturns(Guid userID, Guid filingID);
        int NumberOfUsedReturns(Guid userID, Guid filingID);

        bool IsRegistered(Guid userID, Guid filingID, string Name, string Date, string Ident, bool isFree);
        /// <summary>
        /// isPro defaults to false and offer to null, so callers can leave both out in the plain
        /// case.
        /// </summary>
        bool RegisterSubscription(Guid userID, Guid filingID, short Applicant, string Name, string Date, string Ident, bool isFree, bool autoAccept, bool isPro = false, byte? offer = null);
        void NotifySubscriptionUsage(Guid userID, Guid filingID, short Applicant, string Name, string Date, string Ident, bool isFree, SubscriptionType type, bool isPro = false);
    }
}
