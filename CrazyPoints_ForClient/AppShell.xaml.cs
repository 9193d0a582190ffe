/*
 * Sets up the Shell and maps route names to page types so pages can be reached by string.
 */
using CrazyPoints_ForClient.OnLogin;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CrazyPoints_ForClient
{
    public partial class AppShell : Xamarin.Forms.Shell
    {
        public AppShell()
        {
            InitializeComponent();
            // Both "Login" and "SignIn" resolve to MainPage.
            Routing.RegisterRoute("Login", typeof(MainPage));
            Routing.RegisterRoute("SignIn", typeof(MainPage));
            Routing.RegisterRoute("Dashboard", typeof(HomePage));

        }
    }
}
