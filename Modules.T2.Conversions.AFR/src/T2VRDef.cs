/*
 * Holds named integer ids for the T2 AFR conversion. Small values carry G or S prefixes, and the
 * import-definition region holds larger ids such as Province and State, which DataHealerT2 passes
 * to its KeywordHealSpec attributes. Being const, each value is copied into using code at build
 * time, so a change needs a rebuild of that code.
 */
namespace Modules.T2.Conversions.AFR
{
    internal static class T2VRDef
    {
        /// <summary>
        /// Every value in this class is distinct; a new id that reused a number would make two
        /// names stand for one id.
        /// </summary>
        public const int G2_Jurisdiction = 2;
        public const int G3_Address = 3;
        public const int G13_CorpHistory = 13;
        /// <summary>
        /// From G218 on, each prefixed name shares its suffix with a larger constant below, such as
        /// G273_T2_Autofill with T2_Autofill (28832) and S276_AcctBalance_Type with
        /// AcctBalance_Type (28844).
        /// </summary>
        public const int G218_GRIP_Balance = 218;
        public const int G273_T2_Autofill = 273;
        public const int S274_YearEnd_CGLA = 274;
        public const int S275_CDA = 275;
        public const int S276_AcctBalance_Type = 276;
        public const int S277_Address_Data = 277;
        public const int S278_Email_af = 278;

        #region From Import Definition
        public const int Email = 116;

        public const int Address = 20170;
        public const int Bus_Number = 20030;
        public const int Care_Of = 20175;
        public const int City = 20190;

        // Corporate History (Grp13)
        public const int CorpHistory = 21805;
        public const int DivRefund_h = 21815;
        public const int PriorYearEnd = 20670;

        public const int Jurisdiction = 20120;
        public const int PostCode = 20220;
        public const int ZIPCode = 20204;
        /// <summary>
        /// Province (20200) and State (20203) are the ids that ConvertJurisdictionToE1 and
        /// ConvertStateToE192 are tagged with.
        /// </summary>
        public const int Province = 20200;
        public const int State = 20203;

        // RDTOH Opening CF (Grp64)
        public const int RDTOH_CF = 20685;
        public const int Street = 20180;
        public const int YearEnd = 20010;
        public const int GRIP_Balance = 27741;

        public const int Dividend_Amt = 27754;
        public const int T2_Autofill = 28832;
        public const int NonCaploss = 28833;
        /// <summary>
        /// Caploss (28930) sits among the 2883x ids, so file order does not follow the numbers.
        /// </summary>
        public const int Caploss = 28930;
        public const int YearEnd_CGLA = 28834;
        public const int YearEndTime_CGLA = 28835;
        public const int CapGainLoss = 28836;

        public const int Email_af = 28852;
        public const int Email_Address = 28853;
        public const int CDA = 28837;
        public const int T2054_DatePayable = 28838;
        public const int YE_BalRequest = 28839;
        public const int YETime_BalRequest = 28840;
        public const int Components = 28841;
        public const int DividendPayable = 28842;
        public const int CDA_BalanceAsOf = 28843;
        public const int AcctBalance_Type = 28844;
        public const int AssessedYE = 28845;
        public const int AssessedYE_Time = 28846;
        public const int Interim_Bal = 28847;
        public const int Collectible_Bal = 28848;
        public const int Address_Data = 28849;
        public const int Effective_Date = 28850;
        public const int ReturnMail = 28851;
        public const int Oth_Deductions = 28854;
        public const int Return_FileName = 28856;

        /// <summary>
        /// These four are declared in the order 28355, 28357, 28356, 28358, so their order here
        /// does not follow the numbers.
        /// </summary>
        public const int ERDTOH_CF = 28355;

        public const int EligDivRefund = 28357;
        public const int NERDTOH_CF = 28356;
        public const int NonEligDivRefund = 28358;
        #endregion
    }
}
