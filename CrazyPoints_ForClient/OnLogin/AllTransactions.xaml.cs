/*
 * Shows the logged-in client's transactions in a list. The page reads the client ID cached in the
 * local SQLite login table, posts it to the server, decrypts each returned field and binds the
 * formatted rows to the list. Pull-to-refresh clears the list and reruns the same load. Any
 * failure along the way, including an empty login cache, ends in the same alert.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CrazyPoints_ForClient.Models;
using Newtonsoft.Json;
using Xamarin.Essentials;
using SQLite;

namespace CrazyPoints_ForClient.OnLogin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllTransactions : ContentPage
    {
        /// <summary>
        /// Decrypts every text field of the transactions the server returns.
        /// </summary>
        DataSecurityClass security = new DataSecurityClass();
        public AllTransactions()
        {
            InitializeComponent();
            Transactionbanner_Image.Source = ImageSource.FromResource("CrazyPoints_ForClient.img.transactions_banner.png");
            DAILY_TRANSACTION.ItemsSource = null;
            GetTodaysTransactions();
            DAILY_TRANSACTION.RefreshCommand = new Command(() =>
            {
                // Clearing first means a failed reload leaves the list empty rather than showing
                // the previous rows.
                DAILY_TRANSACTION.ItemsSource = null;
                GetTodaysTransactions();
                DAILY_TRANSACTION.IsRefreshing = false;
            });
        }
        public async void GetTodaysTransactions()
        {
            List<MyTransactionsClass> myTransactionsClasses = new List<MyTransactionsClass>();
            try
            {
                var dbConnection = new SQLiteConnection(App.DBLocation);
                // Ensures the login table exists, so on a fresh install the query returns no rows
                // instead of failing on a missing table.
                dbConnection.CreateTable<CLoginClass>();
                var cachedLogins = dbConnection.Query<CLoginClass>("SELECT CID, CNAME, POINTS, TID FROM CLoginClass");
                // Only the first cached login is used; with no rows this index throws and the
                // catch shows the alert.
                string CID = cachedLogins[0].CID;
                dbConnection.Close();
                var keyValues = new Dictionary<string, string>
            {
                { "CID", CID ?? "" }
            };
                var httpClient = new System.Net.Http.HttpClient();
                var formContent = new System.Net.Http.FormUrlEncodedContent(keyValues);
                httpClient.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (compatible; AcmeInc/1.0)");
                // The response body is parsed as a JSON array; a null result makes Count throw
                // into the catch.
                var transactions = JsonConvert.DeserializeObject<List<MyTransactionsClass>>(await (await httpClient.PostAsync(App.ServerUrl + "Client/GetClientTransaction", formContent)).Content.ReadAsStringAsync());
                int count = transactions.Count;
                myTransactionsClasses.Clear();
                for (int i = 0; i < count; i++)
                {
                    // Each field except the date is decrypted and then labelled, e.g. an amount
                    // decrypting to 500 becomes "B.Amt.: ₹500".
                    MyTransactionsClass myTransactions = new MyTransactionsClass
                    {
                        BNAME = security.Decr(transactions[i].BNAME),
                        FBA = "₹" + security.Decr(transactions[i].FBA),
                        BNO = "B.No.: " + security.Decr(transactions[i].BNO),
                        AMT = "B.Amt.: ₹" + security.Decr(transactions[i].AMT),
                        PR = "Discount: ₹" + security.Decr(transactions[i].PR),
                        PC = "PE (+" + security.Decr(transactions[i].PC) + ")",
                        TDATE = transactions[i].TDATE.ToString(),
                    };
                    myTransactionsClasses.Add(myTransactions);
                }
                // Rows are bound only after all are built, so one failed decryption shows none of
                // them.
                DAILY_TRANSACTION.ItemsSource = myTransactionsClasses;
            }
            catch (Exception)
            {
                await DisplayAlert("Message", "Internet Issue. Fail to load Districts", "Ok");
            }
        }
    }
}
