/*
 * Filing channel: NetFile is 0 and therefore the default, and Efile is 1.
 */
namespace BRINEMEX.Infrastructure.Enums
{
    public enum FilingMode : byte { NetFile, Efile }
}
