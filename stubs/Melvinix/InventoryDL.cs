/*
 * Stand-in for the suite's host library MelvinixDataLib.InventoryDL: the stock calls the module
 * makes, run on the connection (and so the transaction) it is given, against the suite's
 * Inventory, InventoryWarehouse and StockAdjustment tables (see SuiteDatabase).
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace MelvinixDataLib
{
    public static class InventoryDL
    {
        /// <summary>Adds the part's row for the warehouse, with nothing on hand, when it is missing.</summary>
        public static void EnsureInventoryWarehouse(string partNumber, string warehouse, SqlConnection cn)
        {
            Run(cn, "IF NOT EXISTS (SELECT 1 FROM dbo.InventoryWarehouse WHERE PartNumber = @p AND WareHouse = @w) "
                  + "INSERT INTO dbo.InventoryWarehouse (PartNumber, WareHouse, OnHandQty, LastReceivedCost) VALUES (@p, @w, 0, 0)",
                "@p", partNumber, "@w", warehouse);
        }

        /// <summary>Sets the on-hand quantity of the part in the warehouse.</summary>
        public static void UpdateInventoryWarehouseQtyOHSETA(string partNumber, double qty, string warehouse,
            string reason, SqlConnection cn)
        {
            Run(cn, "UPDATE dbo.InventoryWarehouse SET OnHandQty = @q WHERE PartNumber = @p AND WareHouse = @w",
                "@p", partNumber, "@w", warehouse, "@q", qty);
        }

        /// <summary>Sets the item's own on-hand quantity to the sum over its warehouses.</summary>
        public static void UpdateInventoryQtyFromWarehouse(string partNumber, string reason, SqlConnection cn)
        {
            Run(cn, "UPDATE dbo.Inventory SET OnHandQty = (SELECT ISNULL(SUM(OnHandQty), 0) FROM dbo.InventoryWarehouse "
                  + "WHERE PartNumber = @p) WHERE PartNumber = @p", "@p", partNumber);
        }

        /// <summary>Writes one stock adjustment with the quantities before and after, and the time.</summary>
        public static void InsertStockAdjustment(string warehouse, string partNumber, double qtyBefore, double qtyAfter,
            string adjustmentType, string reference, string reason, double unitCost, string user, SqlConnection cn)
        {
            Run(cn, "INSERT INTO dbo.StockAdjustment (WareHouse, PartNumber, QtyBefore, QtyAfter, AdjustmentType, "
                  + "Reference, Reason, UnitCost, AdjustedBy, AdjustedDate) VALUES (@w, @p, @b, @a, @t, @r, @why, @c, @u, GETDATE())",
                "@w", warehouse, "@p", partNumber, "@b", qtyBefore, "@a", qtyAfter, "@t", adjustmentType,
                "@r", reference, "@why", reason, "@c", unitCost, "@u", user);
        }

        /// <summary>Runs one command with name/value pairs: text as nvarchar, numbers as float, null as NULL.</summary>
        private static void Run(SqlConnection cn, string sql, params object[] parameters)
        {
            using (SqlCommand cmd = new SqlCommand(sql, cn))
            {
                for (int i = 0; i < parameters.Length; i += 2)
                {
                    object value = parameters[i + 1];
                    cmd.Parameters.Add((string)parameters[i], value is double ? SqlDbType.Float : SqlDbType.NVarChar)
                        .Value = value ?? DBNull.Value;
                }
                cmd.ExecuteNonQuery();
            }
        }
    }
}
