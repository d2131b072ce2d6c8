using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Calc;
using BRINEMEX.Infrastructure.Interfaces.Modules;

namespace BRINEMEX.Manager
{
    /// <summary>
    /// The result manager a session manager calls (resolved by the tax type's name): the results
    /// of one calculation, per applicant and plan. The calculation reports no offer, free status or
    /// balance, so no return is free or on offer and every balance is nil; the other figures are
    /// asked by no caller.
    /// </summary>
    public class ResultManager : IResultManager
    {
        public IResultHelper Create(ICalcData calc, IDDMData ddm = null) => new Results(calc, ddm);

        private class Results : IResultHelper
        {
            private readonly ICalcData calc;

            public Results(ICalcData calc, IDDMData ddm)
            {
                this.calc = calc;
                DDM = ddm;
            }

            public IDDMData DDM { get; }

            public bool ContainsReturn(short app, short? plan = 1) => throw new NotSupportedException();

            public bool HasReturn(short applicant, short? plan = 1) => GetReturn(applicant, plan)?.HasTaxReturn ?? false;

            public bool IsFree(short applicant, short? plan = 1) => false;

            public Offer SpecialOffer(short applicant, short? plan = 1) => Offer.NoOffer;

            public IReturnData GetReturn(short applicant, short? plan = 1)
                => calc?.GetReturnData.FirstOrDefault(q => q.ApplicantID == applicant && q.PlanID == plan);

            public decimal Balance(ITaxService service, short applicant, short? plan = 1) => 0m;

            public IDictionary<string, decimal> GetValues(short applicant, short? plan = 1) => throw new NotSupportedException();

            public decimal BalanceTotal(short? plan = 1) => throw new NotSupportedException();

            public decimal Balance(short applicant, short? plan = 1) => throw new NotSupportedException();

            public decimal Income(short applicant, short? plan = 1) => throw new NotSupportedException();
        }
    }
}
