/*
 * Answers queries over a calculation result for each applicant and plan: whether a return exists
 * or is free, the special offer, the return data and its named values, and balances and income.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Modules;

namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IResultHelper
    {
        IDDMData DDM { get; } //ddm

        /// <summary>
        /// Every per-applicant query here takes an optional plan that defaults to 1, so a call that
        /// omits it reads plan 1.
        /// </summary>
        bool ContainsReturn(short app, short? plan = 1); //returninterface
        bool HasReturn(short applicant, short? plan = 1); //returninterface
        bool IsFree(short applicant, short? plan = 1); //returninterface
        Offer SpecialOffer(short applicant, short? plan = 1); //returninterface

        IReturnData GetReturn(short applicant, short? plan = 1); //return
        IDictionary<string, decimal> GetValues(short applicant, short? plan = 1); //return

        /// <summary>
        /// Takes no applicant, only the plan.
        /// </summary>
        decimal BalanceTotal(short? plan = 1); //apportionment
        decimal Balance(short applicant, short? plan = 1);
        decimal Balance(ITaxService service, short applicant, short? plan = 1);
        decimal Income(short applicant, short? plan = 1);
    }
}
