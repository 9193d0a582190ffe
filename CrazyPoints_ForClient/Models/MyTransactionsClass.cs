namespace CrazyPoints_ForClient.Models
{
    /// <summary>
    /// One transaction from GetClientTransaction; every field is a string as sent.
    /// </summary>
    public class MyTransactionsClass
    {
        public string BNAME { get; set; }

        public string FBA { get; set; }

        public string BNO { get; set; }

        public string AMT { get; set; }

        public string PR { get; set; }

        public string PC { get; set; }

        public string TDATE { get; set; }

        public MyTransactionsClass()
        {

        }
    }
}
