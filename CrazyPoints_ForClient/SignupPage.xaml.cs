/*
 * Sign-up screen whose constructor only builds the page's XAML-declared controls, which are
 * compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CrazyPoints_ForClient
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignupPage : ContentPage
    {
        public SignupPage()
        {
            InitializeComponent();
        }
    }
}
