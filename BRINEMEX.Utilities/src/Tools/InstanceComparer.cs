/*
 * Decides whether two optional short instance numbers count as equal under an
 * InstanceMatchingStrategyEnum. The static AreInstancesEqual performs the comparison, and the
 * instance only stores a chosen strategy.
 */
namespace BRINEMEX.Utilities.Tools
{
    public class InstanceComparer
    {
        public InstanceComparer(InstanceMatchingStrategyEnum instanceMatchingStrategy)
        {
            InstanceMatchingStrategy = instanceMatchingStrategy;
        }

        public InstanceMatchingStrategyEnum InstanceMatchingStrategy { get; private set; }

        /// <summary>
        /// ContainsLastIdenticalPath compares exactly like ExactMatch. Under MatchOrTemplate, when
        /// both values are present a 0 on either side matches anything, so (0, 5) is true and (3,
        /// 5) is false; if either value is null, they match only when both are null. Any other
        /// strategy value returns false.
        /// </summary>
        public static bool AreInstancesEqual(short? x, short? y, InstanceMatchingStrategyEnum instanceMatchingStrategy)
        {
            bool equal = false;
            switch(instanceMatchingStrategy)
            {
                case InstanceMatchingStrategyEnum.IgnoreInstances:
                    equal = true;
                    break;
                case InstanceMatchingStrategyEnum.ExactMatch:
                case InstanceMatchingStrategyEnum.ContainsLastIdenticalPath:
                    equal = x == y;
                    break;
                case InstanceMatchingStrategyEnum.MatchOrTemplate:
                    if(x != null && y != null)
                    {
                        equal = x == 0 || y == 0 || x == y;
                    }
                    else
                    {
                        equal = x == y;
                    }
                    break;
            }

            return equal;
        }
    }
}
