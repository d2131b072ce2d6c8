/*
 * Holds compile-time string and integer constants: a role name, a set of lookup keys, short
 * element and attribute names, default plan values and folder names, grouped only by position and
 * suffix.
 */
using System;

namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// The class is not static, but it has only const members, so an instance carries nothing;
    /// const values are copied into calling assemblies at compile time, so changing any value here
    /// means rebuilding those callers.
    /// </summary>
    public class Constants
    {
        public const String MellaLiaT2Role = "MellaLiaT2";
        public const String TocGatesConfigKey = "TocGatesFile";
        public const String TocSkeletonConfigKey = "TocSkeletonFile";
        public const String TocTestUserGuidConfigKey = "TocTestUserGuid";
        public const String DDMConfigKey = "DDMFile";
        public const String KeywordIndexKey = "PagesFile";
        public const String CalcFilesFolderKey = "CalcFilesFolder";
        public const String PdfFilesFolderKey = "PdfFilesFolder";


        public const String filingElem = "Filing";
        public const String applicantElem = "Applicant";
        public const String planElem = "Plan";
        public const String dataElem = "Data";
        public const String attSchema = "schema";
        public const String logElem = "Log";
        public const String eventElem = "Event";

        public const String typeAttr = "type";
        public const String yearAttr = "year";
        public const String versionAttr = "version";
        public const String nextAttr = "next";
        public const String prevAttr = "prev";
        public const String idAttr = "id";
        public const String globalAttr = "global";
        public const String nameAttr = "name";
        public const String identAttr = "ident";
        public const String dateAttr = "date";
        /// <summary>
        /// Several values are abbreviations that differ from their field names, such as "pri" and
        /// "crD", so code that matches on the text must use the value, not the field name.
        /// </summary>
        public const String priorityAttr = "pri";
        public const String flagAttr = "flg";
        public const String createdAttr = "crD";
        public const String modifierAttr = "mfD";
        public const String statusAttr = "status";
        public const String paramAttr = "param";
        public const String arrAttr = "arr";
        public const String descAttr = "desc";
        public const String pageAttr = "page";

        public const String structureElem = "S";
        public const String childrenElem = "Items";
        public const String valueElem = "V";
        public const String noteElem = "N";

        /// <summary>
        /// The same default appears as the string "1" and the integer 1; change both together.
        /// </summary>
        public const String defaultPlanValue = "1";
        public const Int32 defaultPlandID = 1;

        public const String versionFile = "0.9.1";
        public const String dirMellalia = "Mellalia";
        public const String dirTemp = "brinemex";

    }
}
