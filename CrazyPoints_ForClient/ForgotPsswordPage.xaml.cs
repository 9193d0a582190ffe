/*
 * Lets a user ask the server to recover a login password by entering an ID of exactly ten
 * characters. The ID is posted as form data, and the server's "STATUS" text, or a failure notice,
 * is shown in an alert.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CrazyPoints_ForClient
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ForgotPsswordPage : ContentPage
	{
		public ForgotPsswordPage ()
		{
			InitializeComponent ();
            // The logo is read from an embedded resource, so the name must match the assembly's
            // resource path.
            LogoImage.Source = ImageSource.FromResource("CrazyPoints_ForClient.img.logo.png");
        }

        private void Back_Button_Clicked(object sender, EventArgs e)
        {
            // Pushes a fresh MainPage onto the navigation stack rather than popping this page.
            Navigation.PushAsync(new MainPage());
        }

        private async void RecoverPassword_Button_Clicked(object sender, EventArgs e)
        {
            // A null entry fails the check through the null-conditional operator; only the
            // character count is tested, not whether the characters are digits.
            if(UID_Entry.Text?.Length==10)
            {

                try
                {
                    Dictionary<string, string> User = new Dictionary<string, string>();
                    User.Add("UID", UID_Entry.Text);
                    HttpClient http_client = new HttpClient();
                    // Sends a single field, UID=<entry text>, URL-encoded.
                    var HTTP_Contents = new FormUrlEncodedContent(User);
                    http_client.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (compatible; AcmeInc/1.0)");
                    // The endpoint path is appended to ServerUrl with no separator added.
                    var HTTP_Result = await http_client.PostAsync(App.ServerUrl + "Client/ClientForgotLoginPassword", HTTP_Contents); 
                    var HTTP_Output = await HTTP_Result.Content.ReadAsStringAsync();
                    var retrieve_otp = JsonConvert.DeserializeObject<Dictionary<string, object>>(HTTP_Output);
                    // The reply must be a JSON object with a "STATUS" key. A missing key, a
                    // non-JSON body or a network failure throws, and the catch shows the failure.
                    string status = retrieve_otp["STATUS"].ToString();
                    // The server's status text is shown unchanged.
                    await DisplayAlert("Alert", status, "Ok");
                }
                catch (Exception)
                {
                    await DisplayAlert("Message", "Internet Issue. Fail to Recover Password", "Ok");
                }
            }
            else
            { 
                await DisplayAlert("Error", "Invalid Mobile Number.","Ok");
            }
        }
    }
}
