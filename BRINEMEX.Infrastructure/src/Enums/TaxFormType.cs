namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Form kind used when selecting forms; AnyForm 0 matches all.
    /// </summary>
    public enum TaxFormType : byte
    {
        AnyForm             = 0,
        Jacket              = 1,    //Jacket is both paper and electronic in any desitination.
        Letter              = 2,    //Client letter.
        Bill                = 3,
        Authorization       = 4,
        Keying              = 5,    //Jurisdictional Worksheets e.g. TP-1029 need to be keyed to
        RSI                 = 6,
        ObsoletePrevious    = 7,    //obsolete forms for previous tax years for the client copy set
        RSIAlberta          = 8,    //only added for Alberta's 2018 decision to print as pdf
        NotSupported        = 9,    //e.g. CRA's 3520BPI
        RSI_GIFI            = 10,   //GIFI worksheet used in some future Phase II IND's rules #Future
        // Names the other parts use that this list lacked (new values).
        Access = 11,
    }
}
