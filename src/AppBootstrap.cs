/// <summary>
/// Builds the application's shared services once, in the static constructor, and exposes them as
/// static properties whose setters are private, so nothing outside the class can replace them.
/// Construction order matters: the settings store feeds the session, the stored credentials and the
/// API address, the cache needs FileTransformer, and the login handler needs both Api and Cache.
/// Any first touch of the class, including a call to LoadCachedInfo, runs this whole chain before
/// the cache is asked to load.
/// </summary>
public static class AppBootstrap {
    private static TextFileTransformer fileTransformer;
    /// <summary>
    /// This must be set before Cache.LoadCachedInfo is called
    /// </summary>
    public static TextFileTransformer FileTransformer {
        get {
            return fileTransformer;
        }

        private set {
            fileTransformer = value;
        }
    }
    /// <summary>
    /// Has no public property; it is only read while the constructor wires up the other services.
    /// </summary>
    private static SettingsStore settingsStore;

    private static PlaceableTemplateLoader templateLoader;
    public static PlaceableTemplateLoader TemplateLoader {
        get {
            return templateLoader;
        }

        private set {
            templateLoader = value;
        }
    }

    private static CredentialCache cache;
    public static CredentialCache Cache {
        get {
            return cache;
        }

        private set {
            cache = value;
        }
    }

    private static IApiClient api;
    public static IApiClient Api {
        get {
            return api;
        }

        private set {
            api = value;
        }
    }

    private static SaveManager loader;
    public static SaveManager Loader {
        get {
            return loader;
        }

        private set {
            loader = value;
        }
    }
    private static MapSettingsController session;
    public static MapSettingsController Session {
        get {
            return session;
        }

        private set {
            session = value;
        }
    }
    private static AsyncCommandHandler loginHandler;
    public static AsyncCommandHandler LoginHandler {
        get {
            return loginHandler;
        }

        private set {
            loginHandler = value;
        }
    }

    static AppBootstrap () {
        // FileTransformer is created first because the CredentialCache constructor below receives it.
        FileTransformer = new TextFileTransformer();

        settingsStore = new SettingsStore();
        Session = new MapSettingsController(settingsStore);
        LanguageCatalog.Initialize(new LocalizationLoader());
        Cache = new CredentialCache($"{StoragePaths.ApplicationSupportDataPath}/cache.xml", settingsStore.FetchSettingValue("username"), settingsStore.FetchSettingValue("password"), FileTransformer);

        TemplateLoader = new PlaceableTemplateLoader(new DefinitionReader());
        // When the ApiUrl setting comes back null, the built-in default address is used instead.
        Api = new AccountServerClient(settingsStore.FetchSettingValue("ApiUrl") ?? "https://service.example/api");
        // Needs Api assigned on the previous line; its result goes into the static StatusMessage
        // during type initialization.
        MapSettingsController.StatusMessage = Api.GetLatestVersion();
        // Must stay after Cache and Api are assigned, because CreateLoginHandler passes both into
        // the handler.
        LoginHandler = CreateLoginHandler();
        Loader = new SaveManager(Session);
    }

    public static void LoadCachedInfo() {
        if (Cache != null) {
            Cache.LoadCachedInfo();
            return;
        }
        DebugLogger.LogWarningFormattedBlock("SecureCache was null when the cached info was supposed to be loaded.");
    }

    private static AsyncCommandHandler CreateLoginHandler() {
        return new AsyncCommandHandler(Api, Cache);
    }
}
