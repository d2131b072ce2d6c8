/*
 * Wraps the given event data in a new ProgressEvent with no further logic.
 */
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Helpers
{
    public static class ProgressFactory
    {
        public static ProgressEvent CreatProgressEvent(IEventData source)
        {
            return new ProgressEvent(source);
        }
    }
}
