/*
 * Plain data holder for a client record: every property is a string except BM and BD, which are
 * ints, and the constructor sets nothing, so unset strings stay null and the ints stay zero.
 */
namespace CrazyPoints_ForClient.Models
{
    public class ClientClass
    {
        public string CNAME { get; set; }

        public string GENDER { get; set; }

        public string MOBILE { get; set; }

        public string EMAIL { get; set; }

        public int BM { get; set; }

        public int BD { get; set; }

        public string CID { get; set; }

        public string TID { get; set; }

        public string POINTS { get; set; }


        public string CSTATUS { get; set; }

        public string RBID { get; set; }

        public string RDATE { get; set; }

        public string STATUS { get; set; }
        public ClientClass()
        {

        }

    }
}
