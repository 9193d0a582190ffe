using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CrazyPoints_ForClient.Models;
using Xamarin.Essentials;

namespace CrazyPoints_ForClient
{
    public partial class App : Application
    {
        /// <summary>Path of the SQLite file that caches the signed-in member.</summary>
        public static string DBLocation { get; set; } = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "CrazyPoints.db3");

        /// <summary>Base URL of the backend; the environment variable SERVER_URL overrides it.</summary>
        public static string ServerUrl { get; set; } = System.Environment.GetEnvironmentVariable("SERVER_URL") ?? "https://rewards.example/";

        public App()
        {
            InitializeComponent();

            // The shell is the root page, so the routes it registers are reachable from the app's
            // first screen onward.
            MainPage = new AppShell();
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
