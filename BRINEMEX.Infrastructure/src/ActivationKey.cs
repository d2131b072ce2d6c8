/*
 * Plain data holder that pairs a key string and serial with return counts and two filing flags.
 */
namespace BRINEMEX.Infrastructure
{
    public class ActivationKey
    {
        public string Key { get; set; }
        public int PaidReturns { get; set; }
        public int FreeReturns { get; set; }
        public bool HasNetfile { get; set; }
        public bool HasEfile { get; set; }
        public string Serial { get; set; }
    }
}
