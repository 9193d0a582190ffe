using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CrazyPoints_ForClient.Models;
using Xamarin.Essentials;

namespace CrazyPoints_ForClient
{
    public partial class App : Application
    {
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
