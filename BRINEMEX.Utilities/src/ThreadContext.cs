/*
 * Stores a tax type, year and language per thread in named thread data slots, so each thread reads
 * only values set on it. A setter must run on a thread before the matching getter: an unset slot
 * returns null, and unboxing that null to an enum or short throws.
 */
using System;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Misc;

namespace BRINEMEX.Utilities
{
    public static class ThreadContext
    {
        private const string str_type = "brinemex_type";

        private const string str_year = "brinemex_year";

        private const string str_lang = "brinemex_lang";


         private const string str_res = "brinemex_res";


        public static TaxTypeEnum Type
        {
             get
            {
                // GetNamedDataSlot returns the same slot for the same name, so this getter and the
                // setter share storage.
                return (TaxTypeEnum)System.Threading.Thread.GetData(System.Threading.Thread.GetNamedDataSlot(str_type));
            }

            set
            {
                System.Threading.Thread.SetData(System.Threading.Thread.GetNamedDataSlot(str_type), value);
            }

        }

        public static short Year
        {

            get
            {
                return (short)System.Threading.Thread.GetData(System.Threading.Thread.GetNamedDataSlot(str_year));
            }

            set
            {
                System.Threading.Thread.SetData(System.Threading.Thread.GetNamedDataSlot(str_year), value);
            }

        }

        public static LanguageEnum Language
        {

             get
            {
                return (LanguageEnum) System.Threading.Thread.GetData(System.Threading.Thread.GetNamedDataSlot(str_lang));
            }

            set
            {
                System.Threading.Thread.SetData(System.Threading.Thread.GetNamedDataSlot(str_lang), value);
            }


        }

    }
}
