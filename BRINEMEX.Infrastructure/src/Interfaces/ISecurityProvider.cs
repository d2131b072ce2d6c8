/*
 * Permission checks for a user on one filing and tax type, split into read, write and modify
 * rights, each of which returns a yes or no answer.
 */
using System;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface ISecurityProvider
    {
        bool CanReadData(Guid userID, Guid filingID, TaxTypeEnum type);
        bool CanWriteData(Guid userID, Guid filingID, TaxTypeEnum type);
        bool CanModifyData(Guid userID, Guid filingID, TaxTypeEnum type);
    }
}
