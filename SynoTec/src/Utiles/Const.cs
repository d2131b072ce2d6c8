namespace SynoTec.Utiles
{
    /// <summary>
    /// List of constants
    /// </summary>
    public static class Const
    {
        // -- Program's language
        public const int ENG = 1;             // -- English language for the program
        /// <summary>
        /// Stored in Global.PROG_LANGUE; only 1 and 2 are used.
        /// </summary>
        public const int FRA = 2;             // -- French langage for the program

        // -- Modes for quebec slips
        public const int HH = 1;              // -- Handmade mode for Quebec slips
        /// <summary>
        /// Mode values are separate from the group values 3 and 4 below, so they never overlap.
        /// </summary>
        public const int SPS = 2;             // -- SPS mode for Quebec slips

        // -- Groupes of slips
        public const int DEP_HH = 3;         // -- DEP handmade file
        /// <summary>
        /// Slip-group values continue after the two Quebec modes.
        /// </summary>
        public const int DPE_SPS = 4;        // -- DPE SPS file

        // -- Error codes
        public const int EMPTY = 1;          // -- No info in the form
        /// <summary>
        /// Error codes start at 1, so 0 can mean no error.
        /// </summary>
        public const int BADTYPE = 2;        // -- We have to check the XML type (for error handling)

        // -- Remarks T4 - per T4 tag
        #region T4
        public const string T4 = "T4";                            // TAG to test with Textbox1.Text
        /// <summary>
        /// The T4, T5 and T3 slips share the same employer name field "&lt;l1_nm&gt;".
        /// </summary>
        public const string T4_TAG = "<T4>";                      // second TAG to compare with
        public const string T4_EMPLNAME = "<l1_nm>";              // Employer name - Field
        #endregion

        // -- Remarks RL-1 - per RL-1 tag
        #region RL-1
        public const string RL1 = "RL-1";                         // TAG to test with Textbox1.Text    
        /// <summary>
        /// Quebec slips are recognized by group element, not by the slip name.
        /// </summary>
        public const string RL1_TAG = "<Groupe01>";               // second TAG to compare with
        public const string RL1_EMPLNAME = "<Nom1>";              // Employer name - Field
        #endregion

        // -- Remarks T5 - per T5 tag
        #region T5
        public const string T5 = "T5";                            // TAG to test with Textbox1.Text;
        public const string T5_TAG = "<T5>";                      // second TAG to compare with
        public const string T5_EMPLNAME = "<l1_nm>";              // Employer name - Field
        #endregion

        // -- Remarks RL-3 - per RL-3 tag
        #region RL-3
        public const string RL3 = "RL-3";                         // TAG to test with Textbox1.Text;
        public const string RL3_TAG = "<Groupe03>";               // second TAG to compare with
        /// <summary>
        /// RL-3 uses "&lt;Nom&gt;" while RL-1 and RL-16 use "&lt;Nom1&gt;".
        /// </summary>
        public const string RL3_EMPLNAME = "<Nom>";               // Employer name - Field
        #endregion

        // -- Remarks T3 - per T3 tag
        #region T3
        public const string T3 = "T3";                            // TAG to test with Textbox1.Text;
        public const string T3_TAG = "<T3>";                      // second TAG to compare with
        public const string T3_EMPLNAME = "<l1_nm>";              // Employer name - Field
        #endregion

        // -- Remarks RL-16 - per RL-16 tag
        #region RL-16
        public const string RL16 = "RL-16";                       // TAG to test with Textbox1.Text;
        public const string RL16_TAG = "<Groupe16>";              // second TAG to compare with
        public const string RL16_EMPLNAME = "<Nom1>";             // Employer name - Field
        #endregion
    }
}
