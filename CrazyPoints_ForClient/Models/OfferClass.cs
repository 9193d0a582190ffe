namespace CrazyPoints_ForClient.Models
{
    /// <summary>
    /// One merchant's offer from GetAllMerchantsInCities: category, name, minimum bill and offer.
    /// </summary>
    public class OfferClass
    {
        public string BCAT { get; set; }

        public string BNAME { get; set; }

        public string MBA { get; set; }

        public string OFFER { get; set; }

        public OfferClass()
        {

        }
    }
}
