using System;

namespace framework_business
{
    public class oGallery
    {
        public int recId { get; set; }
        public string fileName { get; set; } = string.Empty;
        public int pictureTypeId { get; set; }
        public bool isActive { get; set; }
        public string title { get; set; } = string.Empty;
    }

    public class oOrder
    {
        public int recId { get; set; }
        public DateTime dateSent { get; set; }
        public string orderRef { get; set; } = string.Empty;
        public bool orderSent { get; set; }
        public decimal orderTotal { get; set; }
        public int userId { get; set; }
    }

    public class oOrderItems
    {
        public int recId { get; set; }
        public int orderId { get; set; }
        public int qty { get; set; }
        public decimal unitPrice { get; set; }
    }

    public class oPictureType
    {
        public int recId { get; set; }
        public string type { get; set; } = string.Empty;
    }

    public class oProduct
    {
        public int recId { get; set; }
        public string name { get; set; } = string.Empty;
        public bool isActive { get; set; }
        public bool isFeatured { get; set; }
    }

    public class oProductCategory
    {
        public int recId { get; set; }
        public string category { get; set; } = string.Empty;
        public string name { get; set; } = string.Empty;
        public bool isActive { get; set; }
        public int parentId { get; set; }
        public int sequence { get; set; }
    }

    public class oProductOrder
    {
        public string fileName { get; set; } = string.Empty;
        public string name { get; set; } = string.Empty;
        public string priceDisplay { get; set; } = string.Empty;
        public string qty { get; set; } = string.Empty;
        public string totalDisplay { get; set; } = string.Empty;
    }
}
