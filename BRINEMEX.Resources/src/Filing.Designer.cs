namespace BRINEMEX.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Filing {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Filing() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BRINEMEX.Resources.Filing", typeof(Filing).Assembly);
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

        public static string AgreementCRA {
            get {
                return ResourceManager.GetString("AgreementCRA", resourceCulture);
            }
        }
        
        public static string CheckStatus {
            get {
                return ResourceManager.GetString("CheckStatus", resourceCulture);
            }
        }
        
        public static string ConfirmNumber {
            get {
                return ResourceManager.GetString("ConfirmNumber", resourceCulture);
            }
        }
        
        public static string ConnectFail {
            get {
                return ResourceManager.GetString("ConnectFail", resourceCulture);
            }
        }
        
        public static string DocNumber {
            get {
                return ResourceManager.GetString("DocNumber", resourceCulture);
            }
        }
        
        public static string ErrorCodes {
            get {
                return ResourceManager.GetString("ErrorCodes", resourceCulture);
            }
        }
        
        public static string Failed {
            get {
                return ResourceManager.GetString("Failed", resourceCulture);
            }
        }
        
        public static string FederalTitle {
            get {
                return ResourceManager.GetString("FederalTitle", resourceCulture);
            }
        }
        
        public static string FirstName {
            get {
                return ResourceManager.GetString("FirstName", resourceCulture);
            }
        }
        
        public static string FullName {
            get {
                return ResourceManager.GetString("FullName", resourceCulture);
            }
        }
        
        public static string HowToPayCRA {
            get {
                return ResourceManager.GetString("HowToPayCRA", resourceCulture);
            }
        }
        
        public static string Indicator {
            get {
                return ResourceManager.GetString("Indicator", resourceCulture);
            }
        }
        
        public static string IndicatorMessage {
            get {
                return ResourceManager.GetString("IndicatorMessage", resourceCulture);
            }
        }
        
        public static string LastName {
            get {
                return ResourceManager.GetString("LastName", resourceCulture);
            }
        }
        
        public static string LinkChecks {
            get {
                return ResourceManager.GetString("LinkChecks", resourceCulture);
            }
        }
        
        public static string LinkFederal {
            get {
                return ResourceManager.GetString("LinkFederal", resourceCulture);
            }
        }
        
        public static string LinkQuebec {
            get {
                return ResourceManager.GetString("LinkQuebec", resourceCulture);
            }
        }
        
        public static string LinkSummary {
            get {
                return ResourceManager.GetString("LinkSummary", resourceCulture);
            }
        }
        
        public static string LinkTips {
            get {
                return ResourceManager.GetString("LinkTips", resourceCulture);
            }
        }
        
        public static string NetFileChecks {
            get {
                return ResourceManager.GetString("NetFileChecks", resourceCulture);
            }
        }
        
        public static string NetFileClosed {
            get {
                return ResourceManager.GetString("NetFileClosed", resourceCulture);
            }
        }
        
        public static string NetFileCraMsg1 {
            get {
                return ResourceManager.GetString("NetFileCraMsg1", resourceCulture);
            }
        }
        
        public static string NetFileCraMsg2 {
            get {
                return ResourceManager.GetString("NetFileCraMsg2", resourceCulture);
            }
        }
        
        public static string NetFileCraMsg3 {
            get {
                return ResourceManager.GetString("NetFileCraMsg3", resourceCulture);
            }
        }
        
        public static string NetFileCraMsg4 {
            get {
                return ResourceManager.GetString("NetFileCraMsg4", resourceCulture);
            }
        }
        
        public static string NetFileCraMsg5 {
            get {
                return ResourceManager.GetString("NetFileCraMsg5", resourceCulture);
            }
        }
        
        public static string NetFileStatus {
            get {
                return ResourceManager.GetString("NetFileStatus", resourceCulture);
            }
        }
        
        public static string NetFileSummary {
            get {
                return ResourceManager.GetString("NetFileSummary", resourceCulture);
            }
        }
        
        public static string PrintResult {
            get {
                return ResourceManager.GetString("PrintResult", resourceCulture);
            }
        }
        
        public static string PrintTaxReturnTitle {
            get {
                return ResourceManager.GetString("PrintTaxReturnTitle", resourceCulture);
            }
        }
        
        public static string Report01 {
            get {
                return ResourceManager.GetString("Report01", resourceCulture);
            }
        }
        
        public static string Report02 {
            get {
                return ResourceManager.GetString("Report02", resourceCulture);
            }
        }
        
        public static string Report03 {
            get {
                return ResourceManager.GetString("Report03", resourceCulture);
            }
        }
        
        public static string Report04 {
            get {
                return ResourceManager.GetString("Report04", resourceCulture);
            }
        }
        
        public static string Report05 {
            get {
                return ResourceManager.GetString("Report05", resourceCulture);
            }
        }
        
        public static string Report06 {
            get {
                return ResourceManager.GetString("Report06", resourceCulture);
            }
        }
        
        public static string Report07 {
            get {
                return ResourceManager.GetString("Report07", resourceCulture);
            }
        }
        
        public static string Report08 {
            get {
                return ResourceManager.GetString("Report08", resourceCulture);
            }
        }
        
        public static string Report09 {
            get {
                return ResourceManager.GetString("Report09", resourceCulture);
            }
        }
        
        public static string Report10 {
            get {
                return ResourceManager.GetString("Report10", resourceCulture);
            }
        }
        
        public static string Report11 {
            get {
                return ResourceManager.GetString("Report11", resourceCulture);
            }
        }
        
        public static string Report12 {
            get {
                return ResourceManager.GetString("Report12", resourceCulture);
            }
        }
        
        public static string Report13 {
            get {
                return ResourceManager.GetString("Report13", resourceCulture);
            }
        }
        
        public static string Report14 {
            get {
                return ResourceManager.GetString("Report14", resourceCulture);
            }
        }
        
        public static string Result {
            get {
                return ResourceManager.GetString("Result", resourceCulture);
            }
        }
        
        public static string SavePdfTitle {
            get {
                return ResourceManager.GetString("SavePdfTitle", resourceCulture);
            }
        }
        
        public static string SaveResult {
            get {
                return ResourceManager.GetString("SaveResult", resourceCulture);
            }
        }
        
        public static string SubmitFederal {
            get {
                return ResourceManager.GetString("SubmitFederal", resourceCulture);
            }
        }
        
        public static string SubmitQuebec {
            get {
                return ResourceManager.GetString("SubmitQuebec", resourceCulture);
            }
        }
        
        public static string Success {
            get {
                return ResourceManager.GetString("Success", resourceCulture);
            }
        }
        
        public static string TDDInfoMissing {
            get {
                return ResourceManager.GetString("TDDInfoMissing", resourceCulture);
            }
        }
        
        public static string FENVALIN_WebException_401 {
            get {
                return ResourceManager.GetString("FENVALIN_WebException_401", resourceCulture);
            }
        }
        
        public static string FENVALIN_WebException_403 {
            get {
                return ResourceManager.GetString("FENVALIN_WebException_403", resourceCulture);
            }
        }
        
        public static string FENVALIN_WebException_404 {
            get {
                return ResourceManager.GetString("FENVALIN_WebException_404", resourceCulture);
            }
        }
        
        public static string FENVALIN_WebException_423 {
            get {
                return ResourceManager.GetString("FENVALIN_WebException_423", resourceCulture);
            }
        }
        
        public static string FENVALIN_WebException_503 {
            get {
                return ResourceManager.GetString("FENVALIN_WebException_503", resourceCulture);
            }
        }
        
        public static string FENVALIN_WebException_XXX {
            get {
                return ResourceManager.GetString("FENVALIN_WebException_XXX", resourceCulture);
            }
        }
        
        public static string Transmission {
            get {
                return ResourceManager.GetString("Transmission", resourceCulture);
            }
        }
    }
}
