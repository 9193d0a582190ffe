/*
 * Shows merchant offers for a chosen city. The constructor starts GetCities, which posts a fixed
 * state to the server and fills both the cities list and CityPicker from the reply. It then calls
 * GetOffers for the selected city, or the first city if none is selected. GetOffers and the
 * picker's change handler post a city name, pass the name, amount and offer fields through
 * security.Decr, build display text and replace OffersList.ItemsSource. Any exception inside a
 * load's try block ends in an alert.
 */
using CrazyPoints_ForClient.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CrazyPoints_ForClient.OnLogin
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SearchOffers : ContentPage
	{
        /// <summary>
        /// Supplies Decr, which both offer loaders apply to the server's BNAME, MBA and OFFER
        /// values before display.
        /// </summary>
        DataSecurityClass security = new DataSecurityClass();
        
        /// <summary>
        /// GetOffers looks the city up here by the picker's index, so it reads this list rather
        /// than the picker text.
        /// </summary>
        List<CityClass> cities = new List<CityClass>();
        public SearchOffers ()
		{
			InitializeComponent ();

            // Not awaited: the constructor returns at the first await inside GetCities, and the
            // picker and offers fill in later.
            GetCities();

            // Pull-to-refresh reloads the offers of the picked city, or of the first while none is
            // picked.
            OffersList.RefreshCommand = new Command(() =>
            {
                OffersList.ItemsSource = null;
                GetOffers();
                // GetOffers is async void and returns at its first await, so the spinner stops
                // before the new offers arrive.
                OffersList.IsRefreshing = false;
            });
        }

        //Get Cities for Picker
        public async void GetCities()
        {
            // Emptied first, so a repeated call does not append a second copy of the names.
            CityPicker.Items.Clear();

            try
            {

                var postData = new Dictionary<string, string>
                {
                    { "STATE", "MAHARASHTRA"}
                };

                var client = new HttpClient();
                var postDataContent = new FormUrlEncodedContent(postData);
                client.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (compatible; AcmeInc/1.0)");
                // The body is parsed whatever the HTTP status: a non-array body throws in
                // DeserializeObject, and a literal null body gives a null list that throws at
                // Count. Both cases end in the catch.
                var response = await client.PostAsync(App.ServerUrl + "Business/GetAllCities", postDataContent);

                var content = await response.Content.ReadAsStringAsync();


                List<CityClass> list = JsonConvert.DeserializeObject<List<CityClass>>(content);
                int count = list.Count;

                // cities and the picker stay index-aligned because both are cleared and filled
                // together.
                cities.Clear();

                for (int i = 0; i < count; i++)
                {
                    // A null CITY in the response throws at ToString, which stops the fill partway
                    // and shows the alert.
                    CityClass city = new CityClass
                    {
                        CITY = list[i].CITY.ToString()
                    };

                    cities.Add(city);

                    CityPicker.Items.Add(cities[i].CITY.ToString());
              
                }

                // Runs only after the cities arrive, since GetOffers reads cities[0].
                GetOffers();
            }
            catch (Exception)
            {
                await DisplayAlert("Message", "Internet Issue. Fail to load Cities", "Ok");
            }
        }

        //Get Ofers
        public async void GetOffers()
        {

            List<OfferClass> offers = new List<OfferClass>();

            try
            {
                // Throws on an empty city list because cities[0] is read without a count check; the
                // catch then shows the failure.
                int city = CityPicker.SelectedIndex < 0 ? 0 : CityPicker.SelectedIndex;
                // A null name is sent as an empty CITY value rather than being left out.
                var postData = new Dictionary<string, string>
                {
                    { "CITY", cities[city].CITY!=null?cities[city].CITY:"" }
                };

                HttpClient client = new HttpClient();
                var postDataContent = new FormUrlEncodedContent(postData);
                client.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (compatible; AcmeInc/1.0)");
                var response = await client.PostAsync(App.ServerUrl + "Business/GetAllMerchantsInCities", postDataContent);

                var content = await response.Content.ReadAsStringAsync();


                List<OfferClass> list = JsonConvert.DeserializeObject<List<OfferClass>>(content);
                int count = list.Count;

                offers.Clear();

                for (int i = 0; i < count; i++)
                {
                    OfferClass offer = new OfferClass();
                    offer.BCAT = list[i].BCAT;
                    offer.BNAME = security.Decr(list[i].BNAME);
                    offer.MBA = security.Decr(list[i].MBA);
                    // Example: OFFER decrypting to 10 and MBA to 500 gives "Get Flat 10% off on
                    // the purchase of Billing Amount: ₹500 and above.", followed by a second line
                    // about reward points.
                    offer.OFFER = "Get Flat "+ security.Decr(list[i].OFFER) + "% off on the purchase of Billing Amount: ₹"+security.Decr(list[i].MBA) +" and above.\nGet Assured Reward Points on Purchase.";

                    offers.Add(offer);
                }
                // Replaces the whole source, so the list shows only this city's offers; on failure
                // this line is skipped and the list keeps whatever it held.
                OffersList.ItemsSource = offers;

            }
            catch (Exception)
            {
                await DisplayAlert("Message", "Internet Issue. Fail to load Offers", "Ok");
            }


        }

        //Work On Picker change
        private async void CityPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            List<OfferClass> offers = new List<OfferClass>();

            try
            {
                // Uses the picker's text rather than the cities list; with nothing selected,
                // SelectedItem is null and string.Format turns it into an empty CITY.
                var postData = new Dictionary<string, string>
                {
                    { "CITY", string.Format("{0}", CityPicker.SelectedItem) }
                };

                HttpClient client = new HttpClient();
                var postDataContent = new FormUrlEncodedContent(postData);
                client.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (compatible; AcmeInc/1.0)");
                var response = await client.PostAsync(App.ServerUrl + "Business/GetAllMerchantsInCities", postDataContent);

                var content = await response.Content.ReadAsStringAsync();


                List<OfferClass> list = JsonConvert.DeserializeObject<List<OfferClass>>(content);
                int count = list.Count;

                offers.Clear();

                for (int i = 0; i < count; i++)
                {
                    OfferClass offer = new OfferClass();
                    offer.BCAT = list[i].BCAT;
                    // Same decoding and text as GetOffers, so any change to the offer wording must
                    // be made in both places.
                    offer.BNAME = security.Decr(list[i].BNAME);
                    offer.MBA = security.Decr(list[i].MBA);
                    offer.OFFER = "Get Flat " + security.Decr(list[i].OFFER) + "% off on the purchase of Billing Amount: ₹" + security.Decr(list[i].MBA) + " and above.\nGet Assured Reward Points on Purchase.";

                    offers.Add(offer);
                }
                OffersList.ItemsSource = offers;
            }
            catch (Exception)
            {
                await DisplayAlert("Message", "Internet Issue. Fail to load Offers", "Ok");
            }
        }
    }
}
