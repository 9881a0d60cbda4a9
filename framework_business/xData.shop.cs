using System;
using System.Collections;
using System.Globalization;
using Npgsql;

namespace framework_business
{
    public static partial class xData
    {
        /// <summary>
        /// The lines of the order as the cart and the order mail show them: each order item with
        /// its product's name and picture, the unit price and the line total (price times quantity)
        /// as text with two decimals, in the order the items were added.
        /// </summary>
        public static ArrayList FetchProductOrderItems(int orderId, bool isCoreDatabase)
        {
            ArrayList list = new ArrayList();
            using (NpgsqlConnection connection = OpenConnection(isCoreDatabase))
            {
                NpgsqlCommand command = new NpgsqlCommand(
                    "SELECT i.recId, i.productId, i.qty, i.unitPrice, p.name, p.fileName"
                    + " FROM pal_OrderItems i JOIN pal_Product p ON p.recId = i.productId"
                    + " WHERE i.orderId = @orderId ORDER BY i.recId", connection);
                command.Parameters.AddWithValue("orderId", orderId);
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        int qty = reader.IsDBNull(2) ? 0 : reader.GetInt32(2);
                        decimal price = reader.IsDBNull(3) ? 0m : reader.GetDecimal(3);
                        oProductOrder line = new oProductOrder();
                        line.recId = reader.GetInt32(0);
                        line.productId = reader.IsDBNull(1) ? 0 : reader.GetInt32(1);
                        line.qty = qty;
                        line.name = reader.IsDBNull(4) ? string.Empty : reader.GetString(4);
                        line.fileName = reader.IsDBNull(5) ? string.Empty : reader.GetString(5);
                        line.priceDisplay = price.ToString("0.00", CultureInfo.InvariantCulture);
                        line.totalDisplay = (price * qty).ToString("0.00", CultureInfo.InvariantCulture);
                        list.Add(line);
                    }
                }
            }
            return list;
        }
    }
}
