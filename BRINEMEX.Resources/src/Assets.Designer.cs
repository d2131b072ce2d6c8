namespace BRINEMEX.Resources {
    public sealed class Assets
    {
        public Strings Strings 
        { 
            get 
            { 
                return Assets.strings; 
            } 
        }

        public MenuStrings MenuStrings 
        { 
            get 
            { 
                return Assets.menuStrings; 
            } 
        }

        public Intro Intro 
        { 
            get 
            { 
                return Assets.intro; 
            } 
        }

        public Filing Filing 
        { 
            get 
            { 
                return Assets.filing; 
            } 
        }

        public Client Client 
        { 
            get 
            { 
                return Assets.client; 
            } 
        }

        public ErrorStrings Errors 
        { 
            get 
            { 
                return Assets.errors; 
            } 
        }

        public ServerErrors ServerErrors 
        { 
            get 
            { 
                return Assets.serverErrors; 
            } 
        }

        public DDMStrings DDMStrings 
        { 
            get 
            { 
                return Assets.ddmStrings; 
            } 
        }

        private static readonly Strings strings = new Strings();
        private static readonly MenuStrings menuStrings = new MenuStrings();
        private static readonly Intro intro = new Intro();
        private static readonly Filing filing = new Filing();
        private static readonly Client client = new Client();
        private static readonly ErrorStrings errors = new ErrorStrings();
        private static readonly ServerErrors serverErrors = new ServerErrors();
        private static readonly DDMStrings ddmStrings = new DDMStrings();
    }
}
