/*
 * String keys for result values; each constant's text equals its own name, for example Offer is
 * "Offer".
 */
namespace BRINEMEX.Infrastructure.Enums
{
    public static class ResultKeys
    {
        public const string TotalBalance = "TotalBalance";
        public const string Offer = "Offer";
        public const string Name = "Name";
        public const string Income = "Income";
        public const string Balance = "Balance";
    }
}
