/*
 * Shows a client's card screen from a login row cached in SQLite. The constructor sets the tile
 * images, then fills the QR code, referral label, name and points text from the first cached row.
 * Tapping the points areas posts the cached CID to the server, shows the returned TID (and, in one
 * handler, POINTS), and writes both back into the cache table. Values are stored as received and
 * passed through security.Decr only when shown, so cached and fresh values take the same path to
 * the screen. Logout drops the cache table, and every reader recreates it first, so after logout
 * they find no rows and fall into their catch.
 */
using CrazyPoints_ForClient.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CrazyPoints_ForClient.OnLogin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// Shared by every handler; each cached or server value goes through its Decr before it
        /// reaches a control.
        /// </summary>
        private DataSecurityClass security = new DataSecurityClass();
        public HomePage()
        {
            InitializeComponent();
            CP_CardImage.Source = ImageSource.FromResource("CrazyPoints_ForClient.img.card.png");
            OffersImage.Source = ImageSource.FromResource("CrazyPoints_ForClient.img.offer.png");
            ReferEarnImage.Source = ImageSource.FromResource("CrazyPoints_ForClient.img.refer_earn.png");
            TransactionsImage.Source = ImageSource.FromResource("CrazyPoints_ForClient.img.transactions.png");
            SettingsImage.Source = ImageSource.FromResource("CrazyPoints_ForClient.img.profile.png");
            // Called after InitializeComponent so the named controls exist when it assigns them.
            getClientDetails();
        }

        public void getClientDetails()
        {
            try
            {
                SQLite.SQLiteConnection con = new SQLite.SQLiteConnection(App.DBLocation);
                // Recreates the table if logout dropped it, so the query returns an empty list
                // rather than failing on a missing table.
                con.CreateTable<CLoginClass>();

                // Only row 0 of this result is used below, so a cache with several rows shows the
                // first one.
                List<CLoginClass> cachedLogins = con.Query<CLoginClass>("SELECT CID, CNAME, POINTS, TID FROM CLoginClass");
                con.Close();

                // An empty table makes index 0 throw. The catch below then leaves the XAML
                // placeholder QR value and points text on screen, and says so.
                QRCode.BarcodeValue = security.Decr(cachedLogins[0].TID);

                QRLabel.Text = security.Decr(cachedLogins[0].TID);

                UnameLabel.Text = security.Decr(cachedLogins[0].CNAME);

                // If Decr yields 250, the button reads "- You Have Total 250 CP -".
                GetPointsButton.Text = "- You Have Total " + security.Decr(cachedLogins[0].POINTS) + " CP -";


            }
            catch (Exception)
            {
                // Not awaited, because this method is synchronous and is called from the
                // constructor.
                DisplayAlert("Message", "Fail to load Card Details", "Ok");
            }
        }

        private void TransactionsImage_TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new AllTransactions());
        }

        private void OffersImage_TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SearchOffers());
        }

        /// <summary>
        /// The message is built from the labels' current text, so it carries whatever
        /// getClientDetails or a later refresh last put there.
        /// </summary>
        private async void ReferEarnImage_TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var req = new ShareTextRequest
            {
                Text = "Welcome to Crazy Points. Join the program and get discount across the cities. Earn points while Shopping as your Friend "+ UnameLabel.Text+" is doing now. Download Crazy Points Mobile app now and use the referral code "+QRLabel.Text+" while creating your account. So, he can earn 100 Points and you can earn 100 Points. Spend 1cp = ₹1. Happy Shopping Team Crazy Points."
            };

            await Share.RequestAsync(req);
        }

        private void SettingsImage_TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ChangeLoginPassword());
            
        }

        private void LogoutButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                SQLite.SQLiteConnection con = new SQLite.SQLiteConnection(App.DBLocation);
                // Drops the whole table rather than deleting rows; the readers in this page
                // recreate it empty on their next run.
                con.DropTable<CLoginClass>();
                con.Close();
                Navigation.PopAsync();
            }
            catch (Exception )
            {
            }
        }

        private async void GetMyPoints_TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                SQLite.SQLiteConnection con = new SQLite.SQLiteConnection(App.DBLocation);
                con.CreateTable<CLoginClass>();

                // Only CID is needed, because it is the sole field sent to the server.
                List<CLoginClass> cachedLogins = con.Query<CLoginClass>("SELECT CID FROM CLoginClass");

                con.Close();

                // A null CID is sent as an empty string instead of failing here.
                var json = new Dictionary<string, string>
                    {
                        { "CID", cachedLogins[0].CID == null ? "" : cachedLogins[0].CID }
                    };

                var httpClient = new HttpClient();
                var content = new FormUrlEncodedContent(json);

                httpClient.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (compatible; AcmeInc/1.0)");
                // Uses Client/ClientLogin, unlike the handler further down; this one refreshes
                // only the QR code and label, leaving the points text as it was.
                var response = await httpClient.PostAsync(App.ServerUrl + "Client/ClientLogin", content);

                var responseString = await response.Content.ReadAsStringAsync();

                // A response without TID or POINTS throws KeyNotFoundException, which the catch
                // reports as an internet issue just like a failed request.
                var dictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(responseString);

                QRCode.BarcodeValue = security.Decr(dictionary["TID"].ToString());

                QRLabel.Text = security.Decr(dictionary["TID"].ToString());


                //Save to Database
                SQLite.SQLiteConnection con2 = new SQLite.SQLiteConnection(App.DBLocation);
                con2.CreateTable<CLoginClass>();

                // Query runs an UPDATE with no WHERE, so every cached row gets the server's values
                // as received; Decr is applied when getClientDetails reads them back.
                con2.Query<CLoginClass>("UPDATE CLoginClass SET POINTS=?, TID=?", dictionary["POINTS"].ToString(), dictionary["TID"].ToString());
                con2.Close();


            }
            catch (Exception)
            {
                await DisplayAlert("Message", "Internet Issue. Fail to load Points", "Ok");
            }
        }

        private async void GetPointsButton_Clicked(object sender, EventArgs e)
        {
            
        }


        /// <summary>
        /// Same flow as the handler above, but posts to Client/GetMyPoints and also rewrites the
        /// points text.
        /// </summary>
        private async void GetPoints_TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                SQLite.SQLiteConnection con = new SQLite.SQLiteConnection(App.DBLocation);
                con.CreateTable<CLoginClass>();

                List<CLoginClass> cachedLogins = con.Query<CLoginClass>("SELECT CID FROM CLoginClass");

                con.Close();

                var json = new Dictionary<string, string>
                    {
                        { "CID", cachedLogins[0].CID == null ? "" : cachedLogins[0].CID }
                    };

                var httpClient = new HttpClient();
                var content = new FormUrlEncodedContent(json);

                httpClient.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (compatible; AcmeInc/1.0)");
                var response = await httpClient.PostAsync(App.ServerUrl + "Client/GetMyPoints", content);

                var responseString = await response.Content.ReadAsStringAsync();

                // The same missing-key case as above applies: an absent TID or POINTS ends in the
                // catch's alert.
                var dictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(responseString);

                QRCode.BarcodeValue = security.Decr(dictionary["TID"].ToString());

                QRLabel.Text = security.Decr(dictionary["TID"].ToString());

                GetPointsButton.Text = "- You Have Total " + security.Decr(dictionary["POINTS"].ToString()) + " CP -";


                //Save to Database
                SQLite.SQLiteConnection con2 = new SQLite.SQLiteConnection(App.DBLocation);
                con2.CreateTable<CLoginClass>();

                // Stores the raw values, not the Decr results shown above, keeping the cache in
                // the form the server sends.
                con2.Query<CLoginClass>("UPDATE CLoginClass SET POINTS=?, TID=?", dictionary["POINTS"].ToString(), dictionary["TID"].ToString());
                con2.Close();

            }
            catch (Exception)
            {
                // Also shown when the cache is empty after logout, since index 0 throws before any
                // request is made.
                await DisplayAlert("Message", "Internet Issue. Fail to load Points", "Ok");
            }
        }
    }
}
