namespace BRINEMEX.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Intro {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Intro() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BRINEMEX.Resources.Intro", typeof(Intro).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string ActivateTip {
            get {
                return ResourceManager.GetString("ActivateTip", resourceCulture);
            }
        }
        
        public static string AddExtraReturnL1 {
            get {
                return ResourceManager.GetString("AddExtraReturnL1", resourceCulture);
            }
        }
        
        public static string AddExtraReturnL2 {
            get {
                return ResourceManager.GetString("AddExtraReturnL2", resourceCulture);
            }
        }
        
        public static string AddExtraReturnL3 {
            get {
                return ResourceManager.GetString("AddExtraReturnL3", resourceCulture);
            }
        }
        
        public static string AddExtraReturnL4 {
            get {
                return ResourceManager.GetString("AddExtraReturnL4", resourceCulture);
            }
        }
        
        public static string AddExtraReturnL5 {
            get {
                return ResourceManager.GetString("AddExtraReturnL5", resourceCulture);
            }
        }
        
        public static string AddExtraReturnL6 {
            get {
                return ResourceManager.GetString("AddExtraReturnL6", resourceCulture);
            }
        }
        
        public static string AddFamMmbr {
            get {
                return ResourceManager.GetString("AddFamMmbr", resourceCulture);
            }
        }
        
        public static string AddFamMmbrComment {
            get {
                return ResourceManager.GetString("AddFamMmbrComment", resourceCulture);
            }
        }
        
        public static string AddingFamilyMember {
            get {
                return ResourceManager.GetString("AddingFamilyMember", resourceCulture);
            }
        }
        
        public static string AddingFamilyMember2 {
            get {
                return ResourceManager.GetString("AddingFamilyMember2", resourceCulture);
            }
        }
        
        public static string AddRepeat {
            get {
                return ResourceManager.GetString("AddRepeat", resourceCulture);
            }
        }
        
        public static string AddRepeatComment {
            get {
                return ResourceManager.GetString("AddRepeatComment", resourceCulture);
            }
        }
        
        public static string CarryContent {
            get {
                return ResourceManager.GetString("CarryContent", resourceCulture);
            }
        }
        
        public static string CarryFile {
            get {
                return ResourceManager.GetString("CarryFile", resourceCulture);
            }
        }
        
        public static string CarryForwardBrowseHnRDataType {
            get {
                return ResourceManager.GetString("CarryForwardBrowseHnRDataType", resourceCulture);
            }
        }
        
        public static string CarryForwardBrowseTurboTaxDataType {
            get {
                return ResourceManager.GetString("CarryForwardBrowseTurboTaxDataType", resourceCulture);
            }
        }
        
        public static string CarryForwardBrowseMellaliaDataType {
            get {
                return ResourceManager.GetString("CarryForwardBrowseMellaliaDataType", resourceCulture);
            }
        }
        
        public static string CarryForwardGroupItem1 {
            get {
                return ResourceManager.GetString("CarryForwardGroupItem1", resourceCulture);
            }
        }
        
        public static string CarryForwardGroupItem2 {
            get {
                return ResourceManager.GetString("CarryForwardGroupItem2", resourceCulture);
            }
        }
        
        public static string CarryForwardGroupItem3 {
            get {
                return ResourceManager.GetString("CarryForwardGroupItem3", resourceCulture);
            }
        }
        
        public static string CarryForwardGroupTitle {
            get {
                return ResourceManager.GetString("CarryForwardGroupTitle", resourceCulture);
            }
        }
        
        public static string CarryForwardSaveAsName {
            get {
                return ResourceManager.GetString("CarryForwardSaveAsName", resourceCulture);
            }
        }
        
        public static string CarryForwardSelectName {
            get {
                return ResourceManager.GetString("CarryForwardSelectName", resourceCulture);
            }
        }
        
        public static string CarryForwardTitle {
            get {
                return ResourceManager.GetString("CarryForwardTitle", resourceCulture);
            }
        }
        
        public static string CarryForwardTxt {
            get {
                return ResourceManager.GetString("CarryForwardTxt", resourceCulture);
            }
        }
        
        public static string CDOrderFormL1 {
            get {
                return ResourceManager.GetString("CDOrderFormL1", resourceCulture);
            }
        }
        
        public static string CDOrderFormL2 {
            get {
                return ResourceManager.GetString("CDOrderFormL2", resourceCulture);
            }
        }
        
        public static string CDOrderFormL3 {
            get {
                return ResourceManager.GetString("CDOrderFormL3", resourceCulture);
            }
        }
        
        public static string CDOrderFormL4 {
            get {
                return ResourceManager.GetString("CDOrderFormL4", resourceCulture);
            }
        }
        
        public static string CDOrderFormL5 {
            get {
                return ResourceManager.GetString("CDOrderFormL5", resourceCulture);
            }
        }
        
        public static string CDOrderFormL6 {
            get {
                return ResourceManager.GetString("CDOrderFormL6", resourceCulture);
            }
        }
        
        public static string CDOrderFormL7 {
            get {
                return ResourceManager.GetString("CDOrderFormL7", resourceCulture);
            }
        }
        
        public static string CraTaxChangeL1 {
            get {
                return ResourceManager.GetString("CraTaxChangeL1", resourceCulture);
            }
        }
        
        public static string CreateContent {
            get {
                return ResourceManager.GetString("CreateContent", resourceCulture);
            }
        }
        
        public static string CreateFile {
            get {
                return ResourceManager.GetString("CreateFile", resourceCulture);
            }
        }
        
        public static string DeleteComment {
            get {
                return ResourceManager.GetString("DeleteComment", resourceCulture);
            }
        }
        
        public static string ExportComplete {
            get {
                return ResourceManager.GetString("ExportComplete", resourceCulture);
            }
        }
        
        public static string ExportData {
            get {
                return ResourceManager.GetString("ExportData", resourceCulture);
            }
        }
        
        public static string ExportDataContent {
            get {
                return ResourceManager.GetString("ExportDataContent", resourceCulture);
            }
        }
        
        public static string File {
            get {
                return ResourceManager.GetString("File", resourceCulture);
            }
        }
        
        public static string FileSource {
            get {
                return ResourceManager.GetString("FileSource", resourceCulture);
            }
        }
        
        public static string Hash {
            get {
                return ResourceManager.GetString("Hash", resourceCulture);
            }
        }
        
        public static string HelpIconComment {
            get {
                return ResourceManager.GetString("HelpIconComment", resourceCulture);
            }
        }
        
        public static string IconLegendTable {
            get {
                return ResourceManager.GetString("IconLegendTable", resourceCulture);
            }
        }
        
        public static string ImportContent {
            get {
                return ResourceManager.GetString("ImportContent", resourceCulture);
            }
        }
        
        public static string ImportFile {
            get {
                return ResourceManager.GetString("ImportFile", resourceCulture);
            }
        }
        
        public static string LicenseTip {
            get {
                return ResourceManager.GetString("LicenseTip", resourceCulture);
            }
        }
        
        public static string LinkCalculator {
            get {
                return ResourceManager.GetString("LinkCalculator", resourceCulture);
            }
        }
        
        public static string LinkChanges {
            get {
                return ResourceManager.GetString("LinkChanges", resourceCulture);
            }
        }
        
        public static string LinkCRA {
            get {
                return ResourceManager.GetString("LinkCRA", resourceCulture);
            }
        }
        
        public static string LinkLegend {
            get {
                return ResourceManager.GetString("LinkLegend", resourceCulture);
            }
        }
        
        public static string LinkPay {
            get {
                return ResourceManager.GetString("LinkPay", resourceCulture);
            }
        }
        
        public static string LinkRegister {
            get {
                return ResourceManager.GetString("LinkRegister", resourceCulture);
            }
        }
        
        public static string LinkStart {
            get {
                return ResourceManager.GetString("LinkStart", resourceCulture);
            }
        }
        
        public static string LinkTips {
            get {
                return ResourceManager.GetString("LinkTips", resourceCulture);
            }
        }
        
        public static string LinkTour {
            get {
                return ResourceManager.GetString("LinkTour", resourceCulture);
            }
        }
        
        public static string LinkTutorial {
            get {
                return ResourceManager.GetString("LinkTutorial", resourceCulture);
            }
        }
        
        public static string LinkUpdate {
            get {
                return ResourceManager.GetString("LinkUpdate", resourceCulture);
            }
        }
        
        public static string LinkWelcome {
            get {
                return ResourceManager.GetString("LinkWelcome", resourceCulture);
            }
        }
        
        public static string NagNetfileUpCheckNearer {
            get {
                return ResourceManager.GetString("NagNetfileUpCheckNearer", resourceCulture);
            }
        }
        
        public static string NagNetfileUpCheckNow {
            get {
                return ResourceManager.GetString("NagNetfileUpCheckNow", resourceCulture);
            }
        }
        
        public static string NagNetfileUpExplain {
            get {
                return ResourceManager.GetString("NagNetfileUpExplain", resourceCulture);
            }
        }
        
        public static string NagNetfileUpExplainEOL {
            get {
                return ResourceManager.GetString("NagNetfileUpExplainEOL", resourceCulture);
            }
        }
        
        public static string NagNetfileUpMust {
            get {
                return ResourceManager.GetString("NagNetfileUpMust", resourceCulture);
            }
        }
        
        public static string NagNetfileUpMustEOL {
            get {
                return ResourceManager.GetString("NagNetfileUpMustEOL", resourceCulture);
            }
        }
        
        public static string NagNetfileUpOpenDate {
            get {
                return ResourceManager.GetString("NagNetfileUpOpenDate", resourceCulture);
            }
        }
        
        public static string NagNetfileUpOpenDateEOL {
            get {
                return ResourceManager.GetString("NagNetfileUpOpenDateEOL", resourceCulture);
            }
        }
        
        public static string NagUpAdvised {
            get {
                return ResourceManager.GetString("NagUpAdvised", resourceCulture);
            }
        }
        
        public static string NagUpCheckNow {
            get {
                return ResourceManager.GetString("NagUpCheckNow", resourceCulture);
            }
        }
        
        public static string NagUpExplain {
            get {
                return ResourceManager.GetString("NagUpExplain", resourceCulture);
            }
        }
        
        public static string NagUpHRB {
            get {
                return ResourceManager.GetString("NagUpHRB", resourceCulture);
            }
        }
        
        public static string NagUpLately {
            get {
                return ResourceManager.GetString("NagUpLately", resourceCulture);
            }
        }
        
        public static string NagUpOriginal {
            get {
                return ResourceManager.GetString("NagUpOriginal", resourceCulture);
            }
        }
        
        public static string NagUpSaysSince {
            get {
                return ResourceManager.GetString("NagUpSaysSince", resourceCulture);
            }
        }
        
        public static string NagUpTT {
            get {
                return ResourceManager.GetString("NagUpTT", resourceCulture);
            }
        }
        
        public static string NagUpUpdates {
            get {
                return ResourceManager.GetString("NagUpUpdates", resourceCulture);
            }
        }
        
        public static string NewForm {
            get {
                return ResourceManager.GetString("NewForm", resourceCulture);
            }
        }
        
        public static string NewFormComment {
            get {
                return ResourceManager.GetString("NewFormComment", resourceCulture);
            }
        }
        
        public static string OpenContent {
            get {
                return ResourceManager.GetString("OpenContent", resourceCulture);
            }
        }
        
        public static string OpenFile {
            get {
                return ResourceManager.GetString("OpenFile", resourceCulture);
            }
        }
        
        public static string Promo_1 {
            get {
                return ResourceManager.GetString("Promo_1", resourceCulture);
            }
        }
        
        public static string Promo_2 {
            get {
                return ResourceManager.GetString("Promo_2", resourceCulture);
            }
        }
        
        public static string Promo_3 {
            get {
                return ResourceManager.GetString("Promo_3", resourceCulture);
            }
        }
        
        public static string RegisterContent {
            get {
                return ResourceManager.GetString("RegisterContent", resourceCulture);
            }
        }

        public static string RegisterTip {
            get {
                return ResourceManager.GetString("RegisterTip", resourceCulture);
            }
        }

        public static string RegisterTitle {
            get {
                return ResourceManager.GetString("RegisterTitle", resourceCulture);
            }
        }
        
        public static string ResumeFile {
            get {
                return ResourceManager.GetString("ResumeFile", resourceCulture);
            }
        }
        
        public static string RrspCalcL0 {
            get {
                return ResourceManager.GetString("RrspCalcL0", resourceCulture);
            }
        }
        
        public static string RrspCalcL1 {
            get {
                return ResourceManager.GetString("RrspCalcL1", resourceCulture);
            }
        }
        
        public static string StartContent {
            get {
                return ResourceManager.GetString("StartContent", resourceCulture);
            }
        }
        
        public static string StartNew {
            get {
                return ResourceManager.GetString("StartNew", resourceCulture);
            }
        }
        
        public static string StartNow {
            get {
                return ResourceManager.GetString("StartNow", resourceCulture);
            }
        }
        
        public static string StartTitle {
            get {
                return ResourceManager.GetString("StartTitle", resourceCulture);
            }
        }
        
        public static string SymbolsAndIcons {
            get {
                return ResourceManager.GetString("SymbolsAndIcons", resourceCulture);
            }
        }
        
        public static string Tips {
            get {
                return ResourceManager.GetString("Tips", resourceCulture);
            }
        }
        
        public static string TipsComment {
            get {
                return ResourceManager.GetString("TipsComment", resourceCulture);
            }
        }
        
        public static string TourL1 {
            get {
                return ResourceManager.GetString("TourL1", resourceCulture);
            }
        }
        
        public static string Tutorials {
            get {
                return ResourceManager.GetString("Tutorials", resourceCulture);
            }
        }
        
        public static string TutorialTitle {
            get {
                return ResourceManager.GetString("TutorialTitle", resourceCulture);
            }
        }
        
        public static string Update {
            get {
                return ResourceManager.GetString("Update", resourceCulture);
            }
        }
        
        public static string UpdateContent {
            get {
                return ResourceManager.GetString("UpdateContent", resourceCulture);
            }
        }
        
        public static string UpdateTip {
            get {
                return ResourceManager.GetString("UpdateTip", resourceCulture);
            }
        }
        
        public static string UpdateTitle {
            get {
                return ResourceManager.GetString("UpdateTitle", resourceCulture);
            }
        }
        
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        public static string WarningComment {
            get {
                return ResourceManager.GetString("WarningComment", resourceCulture);
            }
        }
        
        public static string WelcomeText {
            get {
                return ResourceManager.GetString("WelcomeText", resourceCulture);
            }
        }
        
        public static string WelcomeTitle {
            get {
                return ResourceManager.GetString("WelcomeTitle", resourceCulture);
            }
        }
        
        public static string WhatsNew {
            get {
                return ResourceManager.GetString("WhatsNew", resourceCulture);
            }
        }
    }
}
