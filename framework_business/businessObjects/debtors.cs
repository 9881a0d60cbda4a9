using System;

namespace framework_business
{
    public class oInvoiceListing
    {
        public int recId { get; set; }
    }


    public class oReceiptListing
    {
        public int recId { get; set; }
    }


    public class oDebitListing
    {
        public int recId { get; set; }
    }


    public class oCreditListing
    {
        public int recId { get; set; }
    }


    public class oAccountRecon
    {
        public int recId { get; set; }
    }

}
