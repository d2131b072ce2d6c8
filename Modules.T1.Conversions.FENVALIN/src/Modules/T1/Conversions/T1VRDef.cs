/*
 * Gathers named integer keyword IDs and string enumeration codes for T1 conversions, tagged with a
 * ConversionSpec attribute. The IDs are const so they can serve as case labels. In the record
 * switch of FENVALINDataImporter.HealRecords, five of them select a DataHealerT1 repair.
 */
using System;

using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.IO;
using System.Linq;

namespace Modules.T1.Conversions
{
  /// <summary>
  /// DEFINIITION T1 CONVERSION VALUE REDEFINITION
  /// </summary>
  [ConversionSpec(taxType: TaxTypeEnum.T1, fromYear: 2016, FromVersion = "19.00")]
  internal class T1VRDef
  {
    public const int Net_Income_h = 12075;
    public const int Net_Income_QC_h = 15947;
    public const int Province_h = 14570;
    public const int Loan_Interest = 14031;
    public const int Loan_Int_CF = 14032;
    public const int Loan_Limit = 14401;
    public const int QDrugInsurCF_m = 14569;
    public const int Elig_Room = 13351;
    public const int Def_StockOpt = 14311;
    public const int QStratInvCFH = 13523;
    public const int T_Slip = 12461;
    public const int RL10_CF = 13537;
    public const int RRSP = 13404;
    public const int RRSP_Issuer = 15479;
    public const int Undeducted_Contr = 13406;
    public const int Dummy_10121 = 10121;
    public const int Tuition_Tax_Hist = 15269;
    public const int Quebec_Amount = 14991;
    public const int Work_Income_QC_h = 16043;
    public const int Income_Hist = 12074;
    public const int Medical_m = 15053;
    public const int SB_ITC_CF = 14275;
    /// <summary>
    /// Seeing this ID in the record stream makes HealRecords call HealSubG272.
    /// </summary>
    public const int RL22_ProtectBegin = 16215;
    public const int RL22_ProtectEnd = 16216;
    public const int Universal_Year = 16217;
    public const int TDD_Child_FName = 16180;
    public const int TDD_Child_FName_30 = 16195;
    public const int Prov_Employ = 12469;
    public const int CPP_Contrib = 13908;
    public const int CPP_Earn = 13909;
    public const int QPP_Earn = 13514;
    public const int EIB_Rate = 14097;
    public const int Cap_Reserves = 12633;
    public const int VentCap_CF = 14274;
    public const int Business_Id = 13635;
    public const int Business_Address = 16420;
    public const int Street_bus = 13611;
    public const int Apartment_bus = 14624;
    public const int City_bu = 13612;
    public const int Province_bu = 13613;
    public const int PostCode_bu = 13614;
    public const int AFR_RRSP_YEAR_HIST = 16505;
    public const int Split_Source_t = 16532;
    public const int Amount_ch = 14141;

    /// <summary>
    /// Table : ENUMÉRATION
    /// </summary>
    public const string E1 = "1";
    /// <summary>
    /// Each code is the decimal text of its suffix, the same form GetEnumRange produces.
    /// </summary>
    public const string E2 = "2";
    public const string E3 = "3";
    public const string E5 = "5";
    public const string E8 = "8";
    public const string E9 = "9";
    public const string E10 = "10";
    public const string E11 = "11";
    public const string E16 = "16";
    public const string E18 = "18";
    public const string E21 = "21";
    public const string E22 = "22";
    public const string E20101 = "20101";
    public const string E20105 = "20105";
    public const string E20107 = "20107";
    public const string E2015 = "2015";

    /// <summary>
    /// Builds the inclusive span as strings: (3, 5) gives "3", "4", "5". The subtraction is done in
    /// int, so start one above end gives an empty array and a larger gap makes Enumerable.Range
    /// throw.
    /// </summary>
    public static string[] GetEnumRange(ushort start, ushort end)
    {
      return Enumerable.Range(start, end - start + 1).Select(x => x.ToString()).ToArray();
    }
  }
}
