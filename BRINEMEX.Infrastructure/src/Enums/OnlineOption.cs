/*
 * Online outcome choices: Fail is the default 0, and ManualMode aliases Manual (10).
 */
namespace BRINEMEX.Infrastructure.Enums
{
    public enum OnlineOption : byte
    {
        Fail = 0,
        Succeed = 1,
        Manual = 10,
        ManualMode = Manual,
    }
}
