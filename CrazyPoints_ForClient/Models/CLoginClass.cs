/*
 * Plain data holder with four string properties and an empty constructor; nothing is computed
 * here.
 */
namespace CrazyPoints_ForClient.Models
{
    public class CLoginClass
    {
        public string CNAME { get; set; }

        public string CID { get; set; }

        public string TID { get; set; }

        public string POINTS { get; set; }

        public CLoginClass()
        {

        }
    }
}
