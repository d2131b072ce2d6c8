/*
 * Shared program-language code, which Prefs.SetPrefs sets to Const.ENG or Const.FRA.
 */
namespace SynoTec.Utiles
{
    public static class Global
    {
        public static int PROG_LANGUE;
    }
}
