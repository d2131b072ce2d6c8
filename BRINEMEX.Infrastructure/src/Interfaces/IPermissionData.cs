/*
 * Gives one user's read, modify and delete rights on one filing as separate flags.
 */
namespace BRINEMEX.Infrastructure.Interfaces
{
    using System;

    public interface IPermissionData
    {
        Guid UserID { get; }
        Guid FilingID { get; }

        bool CanRead { get; }
        bool CanModify { get; }
        bool CanDelete { get; }
    }
}
