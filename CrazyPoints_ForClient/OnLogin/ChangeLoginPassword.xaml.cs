/*
 * Changes the member's login password from a form. The click handler checks the three entries and
 * reads the cached CID from local SQLite. It encrypts the current and confirmation passwords and
 * posts them as form data to the server, then shows the server's STATUS reply and closes the page.
 */
using CrazyPoints_ForClient.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using SQLite;

namespace CrazyPoints_ForClient.OnLogin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeLoginPassword : ContentPage
    {
		DataSecurityClass security = new DataSecurityClass();
		public ChangeLoginPassword()
		{
			InitializeComponent();
		}
		private async void UpdateLoginPassword_Button_Clicked(object sender, EventArgs e)
		{
			// All three entries must hold non-blank text; otherwise the final else asks the user
			// to fill them in.
			if (!string.IsNullOrEmpty(CurrentPassword_Entry.Text) && !string.IsNullOrWhiteSpace(CurrentPassword_Entry.Text) && !string.IsNullOrEmpty(NewPass_Entry.Text) && !string.IsNullOrWhiteSpace(NewPass_Entry.Text) && !string.IsNullOrEmpty(ConfPass_Entry.Text) && !string.IsNullOrWhiteSpace(ConfPass_Entry.Text))
			{
				// Checking length on the confirmation alone is enough because it must equal the
				// new password; "abcd" (4 characters) passes, "abc" does not.
				if (ConfPass_Entry.Text.Length > 3 && ConfPass_Entry.Text == NewPass_Entry.Text)
				{
					try
					{
						SQLiteConnection connection = new SQLiteConnection(App.DBLocation, true);
						// CreateTable makes the table if it is absent, so the query below cannot
						// fail on a fresh database.
						connection.CreateTable<CLoginClass>();
						// Only the first stored row's CID is sent; an empty table throws here and
						// the catch shows the failure.
						List<CLoginClass> cachedLogins = connection.Query<CLoginClass>("SELECT CID FROM CLoginClass");
						connection.Close();
						// NLPASS is sent the confirmation text, which the check above guarantees
						// equals the new password.
						Dictionary<string, string> keyValues = new Dictionary<string, string>
							{
								{"CID", cachedLogins[0].CID??""},
								{"LPASS", security.Encr(CurrentPassword_Entry.Text)??""},
								{"NLPASS", security.Encr(ConfPass_Entry.Text)??""},
							};
						HttpClient client = new HttpClient();
						FormUrlEncodedContent signContent = new FormUrlEncodedContent(keyValues);
						client.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (compatible; AcmeInc/1.0)");

						var result = await client.PostAsync(App.ServerUrl + "Client/ChangeLoginPassword", signContent);
						var json = await result.Content.ReadAsStringAsync();
						var data = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
						// A reply that is not JSON or lacks a STATUS key throws here and lands in
						// the catch.
						await DisplayAlert("Message", data["STATUS"].ToString()??"", "Ok");

						// HomePage pushed this page, so it closes by popping it.
						await Navigation.PopAsync();
					}
					catch (Exception)
					{
						await DisplayAlert("Message", "Internet Issue. Fail to Change Password", "Ok");
					}
				}
				else
				{
					await DisplayAlert("Alert", "New Password and Confirm Password Must be Same and Password Length Must Be Greater Than 3 Charactor", "Ok");
				}
			}
			else
			{
				await DisplayAlert("Alert", "Please Fill Details and Try again", "Ok");
			}
		}
    }
}
