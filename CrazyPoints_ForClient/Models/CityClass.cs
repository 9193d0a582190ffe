/*
 * Holds one city name; SearchOffers deserializes the server's city JSON into lists of it.
 */
namespace CrazyPoints_ForClient.Models
{
    public class CityClass
    {
        public string CITY { get; set; }

        public CityClass()
        {

        }
    }
}
