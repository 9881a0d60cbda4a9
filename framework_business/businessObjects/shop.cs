/*
 * Serializable data holders for the shop: gallery pictures and their types, products and their
 * categories, orders with their item lines, and the cart line oProductOrder. The classes contain
 * only auto-properties and no logic. Every string property starts as an empty string, so a new
 * instance never carries null text. Ints and decimals start at 0, bools at false and DateTime at
 * DateTime.MinValue.
 */
using System;

namespace framework_business
{
    [Serializable]
    public class oGallery
    {
        public int recId { get; set; }
        public string fileName { get; set; } = string.Empty;
        /// <summary>
        /// Takes pNums.PictureType values. The enum name of a value is also the upload folder of
        /// its pictures, and the only value defined there is content = 1.
        /// </summary>
        public int pictureTypeId { get; set; }
        public bool isActive { get; set; }
        public string title { get; set; } = string.Empty;
    }

    [Serializable]
    public class oOrder
    {
        public int recId { get; set; }
        public DateTime dateSent { get; set; }
        public string orderRef { get; set; } = string.Empty;
        public bool orderSent { get; set; }
        public decimal orderTotal { get; set; }
        public int userId { get; set; }
    }

    [Serializable]
    public class oOrderItems
    {
        public int recId { get; set; }
        public int orderId { get; set; }
        public int productId { get; set; }
        public int qty { get; set; }
        public decimal unitPrice { get; set; }
    }

    [Serializable]
    public class oPictureType
    {
        public int recId { get; set; }
        public string type { get; set; } = string.Empty;
    }

    [Serializable]
    public class oProduct
    {
        public int recId { get; set; }
        public int productCategoryId { get; set; }
        public string name { get; set; } = string.Empty;
        public string description { get; set; } = string.Empty;
        public string fileName { get; set; } = string.Empty;
        public decimal price { get; set; }
        public bool isActive { get; set; }
        public bool isFeatured { get; set; }
    }

    [Serializable]
    public class oProductCategory
    {
        public int recId { get; set; }
        public string category { get; set; } = string.Empty;
        public string name { get; set; } = string.Empty;
        public bool isActive { get; set; }
        public int parentId { get; set; }
        public int sequence { get; set; }
    }

    /// <summary>
    /// A line of an order as the cart shows it (not a table): the order item (recId, qty) with its
    /// product's name and picture, and the price and line total as display text.
    /// </summary>
    [Serializable]
    public class oProductOrder
    {
        public int recId { get; set; }
        public int productId { get; set; }
        public string fileName { get; set; } = string.Empty;
        public string name { get; set; } = string.Empty;
        public string priceDisplay { get; set; } = string.Empty;
        /// <summary>
        /// Unlike the price and total texts beside it, qty stays a number, so it can be read back
        /// without parsing.
        /// </summary>
        public int qty { get; set; }
        public string totalDisplay { get; set; } = string.Empty;
    }
}
