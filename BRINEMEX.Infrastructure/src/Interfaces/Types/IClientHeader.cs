/*
 * Read-only pair of name strings, Name1 and Name2.
 */
using System;
namespace BRINEMEX.Infrastructure.Interfaces.Types
{
    public interface IClientHeader
    {
        String Name1 { get; }

        String Name2 { get; }
    }
}
