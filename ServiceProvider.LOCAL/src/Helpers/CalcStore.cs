/*
 * Provides a static lookup of a calculation wrapper by tax type and year, performed while holding
 * two static locks.
 */
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Data;

namespace ServiceProvider.LOCAL.Helpers
{
    public static class CalcStore
    {
        private static readonly object lockLookup = new object();
        private static readonly object lockList = new object();

        public static ICalcWrapper GetCalc(TaxTypeEnum type, short year)
        {
            ICalcWrapper calc = null;

            // Both locks are taken in the same order, lookup then list, so two callers cannot each
            // hold one and wait for the other.
            lock (lockLookup)
            {
                lock (lockList)
                {
                    switch (type)
                    {
                        case TaxTypeEnum.T1:                            
                        default:
                            break;
                    }
                }
            }
            return calc;
        }
    }
}
