using System;
using System.Collections.Generic;
using System.Linq;
using CrazyPoints_ForClient.Models;
using SQLite;
using ZXing;
using ZXing.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CrazyPoints_ForClient
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Encrypts the login ID and password before they are posted; both form fields go through
        /// Encr.
        /// </summary>
        DataSecurityClass security = new DataSecurityClass();

        /// <summary>
        /// Acts as the login screen and, when a cached sign-in row exists, moves straight on to the
        /// home page.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
            // Grap the logo from the embedded resources (E.g. img) and attach it to the Image object. 
            LogoImage.Source = ImageSource.FromResource("CrazyPoints_ForClient.img.logo.png");

            //this routine is to authenticate if client has logged in previously
            try
            {
                //loginmodels
                SQLiteConnection conn = new SQLiteConnection(App.DBLocation);

                //Create table if not exist. This resolves initializing if table is build.
                conn.CreateTable<CLoginClass>();

                //query afterwards
                var cachedLogins = conn.Query<CLoginClass>("SELECT CID, CNAME, POINTS, TID FROM CLoginClass");
                conn.Close();

                // Reading row 0 throws when the table is empty, and the empty catch below then
                // keeps the user on this page; that throw is what tells a first visit from a
                // returning member.
                string logID = cachedLogins[0].TID;

                //go to Homepage
                Navigation.PushAsync(new OnLogin.HomePage());

            }
            catch (Exception)
            {

            }

        }
        //This event enables the user to sign up
        private void Signup_TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SignupPage());
        }

        /// <summary>
        /// Sends the lowercased login ID and the password, reads the JSON reply, and caches the
        /// member only when STATUS is SUCCESS.
        /// </summary>
        private async void LogInButton_Clicked(object sender, EventArgs e)
        {

            // A missing field, a non-JSON reply or a network failure ends up in the outer catch,
            // which shows the same invalid-credentials alert.
            try
            {
                Dictionary<string, string> formContent = new Dictionary<string, string>
                {
                    //Encrypting all pertienent informastion
                    { "UID", security.Encr(UID_Entry.Text.ToLower())},
                    { "PAS", security.Encr(Password_Entry.Text)}
                };
                //HTTP Client for posting datas

                var client = new System.Net.Http.HttpClient();
                var formData = new System.Net.Http.FormUrlEncodedContent(formContent);
                client.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (compatible; AcmeInc/1.0)");
                var response = await client.PostAsync(App.ServerUrl + "Client/ClientLogin", formData);
                var content = await response.Content.ReadAsStringAsync();

                //converting JSON to Datas/variables
                Dictionary<string, object> formValues = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(content);

                // Every key is read before STATUS is checked, so a reply without BM or BD counts
                // as a failed login even though those two values are never saved.
                var id = formValues["CID"].ToString();
                var clname = formValues["CNAME"].ToString();
                var bm = formValues["BM"].ToString();
                var bd = formValues["BD"].ToString();
                var tid = formValues["TID"].ToString();
                var points = formValues["POINTS"].ToString();

                if (formValues["STATUS"].ToString() == "SUCCESS")
                {
                    //db cleaning
                    try
                    {
                        // The table is dropped before it is recreated so that only the latest
                        // member's row is left and row 0 in the constructor always refers to them.
                        SQLiteConnection conn = new SQLiteConnection(App.DBLocation);

                        //db droping table
                        conn.DropTable<CLoginClass>();

                        //dbclosing
                        conn.Close();

                    }
                    catch (Exception)
                    {

                    }
                    // If caching fails, no navigation happens and no message is shown.
                    try
                    {
                        //loginmodels
                        SQLiteConnection conn = new SQLiteConnection(App.DBLocation);

                        //Create table if not exist. This resolves initializing if table is build.
                        conn.CreateTable<CLoginClass>();

                        //saving
                        var login = new CLoginClass
                        {
                            CID = id,
                            CNAME = clname,
                            POINTS = points,
                            TID = tid
                        };

                        //saving massive
                        conn.Insert(login);
                        conn.Close();

                        //transferring
                        await Navigation.PushAsync(new OnLogin.HomePage());

                    }
                    catch (Exception)
                    {

                    }

                }

                else
                {

                    //Output Response
                    await DisplayAlert("Error", formValues["STATUS"].ToString(), "Ok");


                }

            }
            catch (Exception)
            {
                //Output Response
                await DisplayAlert("Error", "Invalid Login Credentials", "Ok");
            }
        }

        private void ForgotPassword_Button_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ForgotPsswordPage());
        }
    }
}
