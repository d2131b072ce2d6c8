/*
 * Numbers the asynchronous actions with explicit values, so each member keeps its number even if
 * members are added or reordered.
 */
namespace BRINEMEX.Infrastructure
{
    /// <summary>
    /// Asynchronous action identifiers
    /// </summary>
    public enum AsyncAction
    {
        /// <summary>
        /// NA is 0, so default(AsyncAction) and any unset field read as NA; the values run without
        /// gaps from 0 to 31.
        /// </summary>
        NA = 0,
        GetApplicants = 1,
        AddApplicant = 2,
        RemoveApplicant = 3,
        GetPlans = 4,
        AddPlan = 5,
        RemovePlan = 6,
        GetToc = 7,
        AddPage = 8,
        RemovePage = 9,
        GetPage = 10,
        GetXiglData = 11,
        GetGlobals = 12,
        RefreshGlobals = 13,
        PersistData = 14,
        PurgeData = 15,
        GetDdm = 16,
        GetHelp = 17,
        GetReturn = 18,
        GetForms = 19,
        GetNodes = 20,
        LoadXigl = 21,
        WhiteRabbit = 22,
        NavigatePrevious = 23,
        NavigateNext = 24,
        NavigateUp = 25,
        SoftExit = 26,
        Exit = 27,
        Submit = 28,
        LoadCompare = 29,
        GetCompareData = 30,
        SubscriptionCheck = 31,
    }
}
