using CrazyPoints_ForClient.OnLogin;
using CrazyPoints_ForClient.Within;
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
            // Route names are the strings used in Shell navigation; renaming one here breaks any
            // navigation call using the old name.
            Routing.RegisterRoute("Login", typeof(Login));
            Routing.RegisterRoute("SignIn", typeof(SignIn));
            Routing.RegisterRoute("Dashboard", typeof(Dashboard));

        }
    }
}
