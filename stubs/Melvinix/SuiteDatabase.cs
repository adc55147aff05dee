/*
 * Stand-in for the suite's main database outside the module: its Inventory, InventoryWarehouse,
 * InventoryAlias and StockAdjustment tables in their plainest form, created when missing, with a
 * few sample items and stock in two warehouses (MAIN and RAW) so every job can be tried.
 */
using System.Data.SqlClient;

namespace MelvinixDataLib
{
    /// <summary>
    /// Runs one batch that creates the Inventory, InventoryWarehouse, InventoryAlias and
    /// StockAdjustment tables and seeds sample items and warehouse stock, but only when
    /// dbo.Inventory is missing; once that table exists, the batch creates and checks nothing else.
    /// </summary>
    public static class SuiteDatabase
    {
        private const string Sql = @"
IF OBJECT_ID(N'dbo.Inventory', N'U') IS NULL
BEGIN
    CREATE TABLE dbo.Inventory (
        PartNumber nvarchar(30) NOT NULL CONSTRAINT PK_Inventory PRIMARY KEY,
        Description nvarchar(100) NULL,
        StandardCost float NULL,
        LastReceivedCost float NULL,
        LastReceivedDate datetime NULL,
        Active bit NULL,
        NonStockItem bit NULL,
        Serialised bit NULL,
        OnHandQty float NOT NULL CONSTRAINT DF_Inventory_OnHandQty DEFAULT (0));
    CREATE TABLE dbo.InventoryWarehouse (
        PartNumber nvarchar(30) NOT NULL,
        WareHouse nvarchar(30) NOT NULL,
        OnHandQty float NOT NULL CONSTRAINT DF_InventoryWarehouse_OnHandQty DEFAULT (0),
        LastReceivedCost float NULL,
        CONSTRAINT PK_InventoryWarehouse PRIMARY KEY (PartNumber, WareHouse));
    CREATE TABLE dbo.InventoryAlias (
        Itemcode nvarchar(30) NOT NULL,
        Alias nvarchar(30) NOT NULL);
    CREATE TABLE dbo.StockAdjustment (
        Id int IDENTITY(1,1) NOT NULL CONSTRAINT PK_StockAdjustment PRIMARY KEY,
        WareHouse nvarchar(30) NOT NULL,
        PartNumber nvarchar(30) NOT NULL,
        QtyBefore float NOT NULL,
        QtyAfter float NOT NULL,
        AdjustmentType nvarchar(20) NULL,
        Reference nvarchar(30) NULL,
        Reason nvarchar(255) NULL,
        UnitCost float NULL,
        AdjustedBy nvarchar(50) NULL,
        AdjustedDate datetime NOT NULL);
    INSERT INTO dbo.Inventory (PartNumber, Description, StandardCost, LastReceivedCost, Active, NonStockItem, Serialised, OnHandQty) VALUES
        (N'FLOUR', N'Wheat flour (kg)', 0.80, 0.85, 1, 0, 0, 550),
        (N'SUGAR', N'Caster sugar (kg)', 1.20, 0, 1, 0, 0, 200),
        (N'BUTTER', N'Butter (kg)', 4.50, 4.60, 1, 0, 0, 100),
        (N'BOX', N'Carton box', 0.30, 0.30, 1, 0, 0, 1000),
        (N'LABEL', N'Printed label', 0.05, 0, 1, 0, 0, 2000),
        (N'BISCUIT', N'Butter biscuits (kg)', 0, 0, 1, 0, 0, 0),
        (N'CRUMBS', N'Biscuit crumbs (kg)', 0.50, 0, 1, 0, 0, 0),
        (N'WATER', N'Process water (l)', 0.01, 0, 1, 1, 0, 0);
    INSERT INTO dbo.InventoryWarehouse (PartNumber, WareHouse, OnHandQty, LastReceivedCost) VALUES
        (N'FLOUR', N'RAW', 500, 0.85), (N'FLOUR', N'MAIN', 50, 0.85), (N'SUGAR', N'RAW', 200, 0),
        (N'BUTTER', N'RAW', 100, 4.60), (N'BOX', N'MAIN', 1000, 0.30), (N'LABEL', N'MAIN', 2000, 0),
        (N'BISCUIT', N'MAIN', 0, 0);
END;";

        /// <summary>Creates the suite's inventory tables and sample stock when the database has none.</summary>
        public static void Ensure(string connectionString)
        {
            using (var cn = new SqlConnection(connectionString))
            using (var cmd = new SqlCommand(Sql, cn))
            {
                cn.Open();
                cmd.ExecuteNonQuery();
            }
        }
    }
}
