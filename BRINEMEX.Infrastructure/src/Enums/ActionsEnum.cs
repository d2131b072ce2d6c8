/*
 * Kinds of action on data, stored as byte values 0 to 5 in declared order.
 */
namespace BRINEMEX.Infrastructure.Enums
{
    public enum ActionsEnum : byte { Add, Update, Delete, Refresh, Reset, Init }
}
