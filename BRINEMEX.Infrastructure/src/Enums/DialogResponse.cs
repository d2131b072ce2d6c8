/*
 * Dialog outcomes: OK is 0, CANCEL is 1 and CLOSE is 2.
 */
namespace BRINEMEX.Infrastructure.Enums
{
    public enum DialogResponse : byte { OK, CANCEL, CLOSE }
}
