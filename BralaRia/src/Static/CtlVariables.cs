using System.Collections.Generic;
using System.IO;
using BRINEMEX.Infrastructure.Enums;

namespace BralaRia.Static
{
    /// <summary>
    /// Program-wide state. Global is filled from the preferences (Config.Open) and copied back by
    /// Config.Save; FilesAndPath gives the files the host tax program ships under its path.
    /// </summary>
    public static class CtlVariables
    {
        public static class Global
        {
            /// <summary> Interface language: "e" or "f" </summary>
            public static string PROG_LANGUE = "e";
            public static string TAXYEAR = "2023";
            public static string PRODUIT = "T1";
            /// <summary> Folder of the personalized letters; empty until one is set </summary>
            public static string DEFAULT_PATH = string.Empty;
            /// <summary> FENLAVIA Max folder (registry "Program path", then App.config ResourcesPath) </summary>
            public static string DTMAX_PATH = string.Empty;
            public static int MODE = 1;
            public static bool SHOW_RESULTS = false;
            public static bool SEARCH_UP = false;
            public static bool SEARCH_WORDONLY = false;
            public static bool SEARCH_CASSE = false;
            public static List<string> LIST_FIND = new List<string>();
            public static List<string> LIST_REPLACE = new List<string>();
            public static LanguageEnum StartupLang = default(LanguageEnum);
        }

        public static class FilesAndPath
        {
            /// <summary> The shipped templates D{product}WLET.{yy}E|F sit in the FENLAVIA Max folder </summary>
            public static string Template_Path => Path.GetFullPath(Global.DTMAX_PATH);
            /// <summary> One folder per tax year (kb\2023) holding the letter-variables page </summary>
            public static string Letter_Vars => Path.Combine(Template_Path, "kb");
            public static string Letter_File = "letvars.htm";
            /// <summary> Preview samples, one file per made-up client, in samples\EN and samples\FR </summary>
            public static string Samples => Path.Combine(Template_Path, "samples");
        }
    }
}
