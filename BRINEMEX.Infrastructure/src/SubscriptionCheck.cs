/*
 * Result holder for a subscription query, carrying capability flags, three string fields, counts
 * of subscriptions and free returns, and a tax type and year.
 */
using System;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure
{
    public class SubscriptionCheck
    {
        /// <summary>
        /// Flags start false and counts zero; HasPhoneSupport is false by default anyway, Check1 to
        /// Check3 stay null, and TaxType and TaxYEar keep zero defaults.
        /// </summary>
        public SubscriptionCheck()
        {
            this.ActiveSubscription = false;
            this.HasEfile = false;
            this.CanFileReturn = false;            
            this.FreeReturnsAvailable = 0;
            this.SubscriptionsAvailable = 0;
        }

        public bool ActiveSubscription { get; set; }
        public bool HasEfile { get; set; }        
        public bool CanFileReturn { get; set; }
        public bool HasPhoneSupport { get; set; }

        public string Check1 { get; set; }
        public string Check2 { get; set; }
        public string Check3 { get; set; }

        public int SubscriptionsAvailable { get; set; }        
        public int FreeReturnsAvailable { get; set; }
        public TaxTypeEnum TaxType { get; set; }
        public Int16 TaxYEar { get; set; }
    }
}
