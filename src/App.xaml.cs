/*
 * Sets up shared app state: the constructor registers services with the dependency container, adds
 * navigation routes for four pages, creates empty lists and settings, and shows the shell. On
 * start, host, store and POS values are read from secure storage. Only when host and store are
 * both present is a shared HTTP client built for that store's JSON API. Other code reads these
 * static members.
 */
using MelnoTor.Helpers;
using MelnoTor.Services;
using System.Net.Http.Headers;

namespace MelnoTor {
    public partial class App : Application {
        /// <summary>
        /// Stays null until InitializingItems finds both Server and StoreId, so callers must handle
        /// a missing client.
        /// </summary>
        public static HttpClient httpClient { get; set; }
        public static StoreSetting StoreSetting { get; set; }
        public static List<string> TechNames { get; set; }
        public static List<string> ProductNames { get; set; }

        public App() {
            InitializeComponent();
            DependencyService.Register<NavigationService>();
            DependencyService.Register<PushOverService>();
            DependencyService.Register<AlertService>();
            DependencyService.Register<PrinozoCloudService>();
            // Route names are the pages' full type names, so navigation must pass
            // typeof(Page).FullName to match.
            Routing.RegisterRoute(typeof(NewAppointmentPage).FullName, typeof(NewAppointmentPage));
            Routing.RegisterRoute(typeof(SchedulePage).FullName, typeof(SchedulePage));
            Routing.RegisterRoute(typeof(EditAppointmentPage).FullName, typeof(EditAppointmentPage));
            Routing.RegisterRoute(typeof(SettingPage).FullName, typeof(SettingPage));
            TechNames = new List<string>();
            ProductNames = new List<string>();
            StoreSetting = new StoreSetting();
            MainPage = new ShellPage();
        }

        protected override Window CreateWindow(IActivationState activationState) {
            return base.CreateWindow(activationState);
        }

        /// <summary>
        /// Because this is async void, OnStart returns before loading finishes, so pages can run
        /// while httpClient is still null.
        /// </summary>
        protected override async void OnStart() {
            base.OnStart();
            await InitializingItems();
        }

        protected override void OnResume() {
            base.OnResume();
        }

        private async Task InitializingItems() {
            StoreSetting.Server = await SecureStorage.GetAsync("HostServer");
            StoreSetting.StoreId = await SecureStorage.GetAsync("StoreId");
            StoreSetting.PosId = await SecureStorage.GetAsync("PosId");
            // PosId is not required. For example, Server "a" with an empty StoreId builds no
            // client.
            if (!string.IsNullOrEmpty(StoreSetting.Server) && !string.IsNullOrEmpty(StoreSetting.StoreId)) {
                httpClient = new HttpClient();
                // The trailing slash keeps relative request paths under api/ instead of replacing
                // the last segment.
                httpClient.BaseAddress = new Uri($"https://{StoreSetting.Server}.store-cloud.example/{StoreSetting.StoreId}/api/");
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "BASIC_AUTH_CREDENTIALS_PLACEHOLDER");
            }
        }
    }
}
