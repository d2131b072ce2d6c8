namespace Modules.T1.Conversions
{
/*BRINEMEX*/ public static class T1VRDef
/*BRINEMEX*/ {
/*BRINEMEX*/     public const int Sex                                          = 702  ; //  Single.pdf               Line 1
/*BRINEMEX*/     public const int Title                                        = 12132;
/*BRINEMEX*/     public const int Vehicle_Exp                                  = 13608;  //  taxableempbenefits.pdf   Line 1
/*BRINEMEX*/     public const int Car_Level                                    = 14840;  //  taxableempbenefits.pdf   Line 2
/*BRINEMEX*/     public const int Control_op                                   = 14260;  //  taxableempbenefits.pdf   Line 3
/*BRINEMEX*/     public const int Control_ops                                  = 15661;  //  taxableempbenefits.pdf   Line 4
/*BRINEMEX*/     public const int Claim_By                                     = 14263;  //  taxableempbenefits.pdf   Line Claim_By (8)
/*BRINEMEX*/     public const int Claim                                        = 14264;  //  taxableempbenefits.pdf   Line Claim (10-12)
/*BRINEMEX*/     public const int Cpt30_Form                                   = 15760;  //  Single.pdf
/*BRINEMEX*/     public const int Prior_CPP_Elect                              = 15752;  //  Single.pdf
/*BRINEMEX*/     public const int UFILESOLIDARITY                              = 10017;  //  t1locontrol.pdf
/*BRINEMEX*/     public const int Residence                                    = 17038;  //  t1locontrol.pdf
/*BRINEMEX*/     public const int Cap_History                                  = 14139;  //  t1e1s.pdf
/*BRINEMEX*/     public const int TaxShieldMeth                                = 10127;
/*BRINEMEX*/     public const int Accel_Refund                                 = 14063;
/*BRINEMEX*/     public const int PreparerCode                                 = 12920;
/*BRINEMEX*/     public const int Consent_Years                                = 14530;  //  t1e40.pdf
/*BRINEMEX*/     public const string E0                    = "0";
/*BRINEMEX*/     public const string E1                    = "1";
/*BRINEMEX*/     public const string E2                    = "2";
/*BRINEMEX*/     public const string E3                    = "3";
/*BRINEMEX*/     public const string E5                    = "5";
/*BRINEMEX*/     public const string E8                    = "8";
/*BRINEMEX*/     public const string E10                   = "10";
/*BRINEMEX*/     public const string E11                   = "11";
/*BRINEMEX*/     public const string E16                   = "16";
/*BRINEMEX*/     public const string E21                   = "21";
/*BRINEMEX*/     public const string E22                   = "22";
/*BRINEMEX*/     public const string E25                   = "25";
/*BRINEMEX*/     public const string E40                   = "40";
/*BRINEMEX*/     public const string E41                   = "41";
/*BRINEMEX*/
/*BRINEMEX*/     public const string G28                   = "28";
/*BRINEMEX*/     public const string G76                   = "76";
/*BRINEMEX*/     public const string G79                   = "79";
/*BRINEMEX*/     public const string G109                  = "109";
/*BRINEMEX*/     public const string G116                  = "116";
/*BRINEMEX*/     public const string G132                  = "132";
/*BRINEMEX*/     public const string G148                  = "148";
/*BRINEMEX*/     public const string G149                  = "149";
/*BRINEMEX*/     public const string G233                  = "233";
/*BRINEMEX*/ }
}
