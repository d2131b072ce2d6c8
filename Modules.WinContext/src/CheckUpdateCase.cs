/*
 * Lists the points in the application's flow at which an update check can be triggered.
 */
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Utilities;

namespace Modules.WinContext
{
    public enum CheckUpdateCase
    {
        OnAppStart,
        OnConversionTT,
        OnConversionHRB,
        OnPrint,
        OnPDF,
        OnNetFile,
        OnCF,
    }
}
