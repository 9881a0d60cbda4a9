using System;
using Npgsql;

namespace framework_business
{
    public static partial class xData
    {
        /// <summary>
        /// Sets the rate of the procedure code in the tariff plan planCode, or in every tariff plan
        /// when planCode is empty. A plan that has no rate row for the code yet gets one, so the
        /// rate is set whether the plan came before or after the procedure.
        /// </summary>
        public static bool UpdateRates(string planCode, string procedureCode, decimal rate, bool isCoreDatabase)
        {
            bool allPlans = string.IsNullOrEmpty(planCode);
            using (NpgsqlConnection connection = OpenConnection(isCoreDatabase))
            using (NpgsqlTransaction transaction = connection.BeginTransaction())
            {
                NpgsqlCommand update = new NpgsqlCommand(
                    "UPDATE pal_TariffRate SET rate = @rate WHERE procedureCode = @procedureCode"
                    + (allPlans ? string.Empty : " AND planCode = @planCode"), connection, transaction);
                update.Parameters.AddWithValue("rate", rate);
                update.Parameters.AddWithValue("procedureCode", procedureCode ?? string.Empty);
                if (!allPlans) update.Parameters.AddWithValue("planCode", planCode);
                update.ExecuteNonQuery();

                NpgsqlCommand insert = new NpgsqlCommand(
                    "INSERT INTO pal_TariffRate (planCode, procedureCode, rate) SELECT p.code, @procedureCode, @rate FROM pal_TariffPlan p"
                    + " WHERE NOT EXISTS (SELECT 1 FROM pal_TariffRate r WHERE r.planCode = p.code AND r.procedureCode = @procedureCode)"
                    + (allPlans ? string.Empty : " AND p.code = @planCode"), connection, transaction);
                insert.Parameters.AddWithValue("rate", rate);
                insert.Parameters.AddWithValue("procedureCode", procedureCode ?? string.Empty);
                if (!allPlans) insert.Parameters.AddWithValue("planCode", planCode);
                insert.ExecuteNonQuery();

                transaction.Commit();
                return true;
            }
        }
    }
}
