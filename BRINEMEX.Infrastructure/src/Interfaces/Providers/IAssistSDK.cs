/*
 * Yields an IFileProvider, either by creating a filing for a tax type and year or by loading one
 * from a path.
 */
using System;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    public interface IAssistSDK
    {
        IFileProvider CreateFile(Guid filingID, TaxTypeEnum type, short year, string path = null);
        IFileProvider LoadFile(string path, string pass = null);
    }
}
