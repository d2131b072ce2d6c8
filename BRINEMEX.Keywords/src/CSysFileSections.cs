/// <summary>
/// Integer constants used as section numbers, most named with a SECTION or SECT suffix. The section
/// values run from 1 to 29 with 13 unused, while MAX_SYS_FILE_SECTIONS at 1000 and
/// ENM_TEXTINDEXFACTOR at 16 fall outside that run.
/// </summary>
public static class CSysFileSections
{
	public const int MAX_SYS_FILE_SECTIONS = 1000;
	public const int KW_SECTION = 1;
	public const int T2_3_TABMGR_SECTION = 2;
	public const int T2_3_GRP_SECTION = 3;
	public const int EDIT_KW_SECTION = 4;
	public const int EDIT_MSG_SECTION = 5;
	public const int ENM_SET_SECTION = 6;
	public const int ENM_ITEM_SECTION = 7;
	public const int ENM_TEXT_SECTION = 8;
	public const int EDIT_KW_FRENCH_SECTION = 9;
	public const int EDIT_MSG2_SECTION = 10;
	public const int KW_MANUAL_TEXT_SECTION = 11;
	public const int KW_MANUAL_INDEX_SECTION = 12;
	public const int ENUM_MANUAL_TEXT_SECTION = 14;
	public const int ENUM_MANUAL_INDEX_SECTION = 15;
	public const int ALIAS_SECTION = 16;
	public const int KW_1LINE_HELP_SECT = 17;
	public const int KW_1LINE_HELPIDX_SECT = 18;
	public const int ALPHAHELPIDX_SECTION = 19;
	public const int ALPHAHELPDATA_SECTION = 20;
	public const int JACKETHELPIDX_SECTION = 21;
	public const int JACKETHELPDATA_SECTION = 22;
	public const int SCHEDHELPIDX_SECTION = 23;
	public const int SCHEDHELPDATA_SECTION = 24;
	public const int ENM_CTRL_HARDCOPY_SECTION = 25;
	public const int MAN_SECTIONIDX_SECTION = 26;
	public const int MAN_SECTIONDATA_SECTION = 27;
	public const int HELP_TITLE_TEXT_SECT = 28;
	public const int HELP_TITLE_IDX_SECT = 29;
	public const int ENM_TEXTINDEXFACTOR = 16;
}
