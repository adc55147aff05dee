/*
 * Reads and changes the production records in SQL Server through ADO.NET: settings, plant lines,
 * shifts, recipes with their stages, BOM lines and QC checks, batches with their stages and lines,
 * QC results, downtime and the ledger of postings. Every method opens its own short-lived
 * connection. Changes with several steps run either in an explicit SqlTransaction (creating
 * batches, saving recipes, status and stage changes) or inside InScope's TransactionScope
 * (postings, output, QC decisions, closing). In both cases the batch row is first read under
 * UPDLOCK, so two changes to one batch queue behind each other. Postings flow into a transaction
 * row, the order line's ActualQty, the order's cost bucket and, for stock items, MoveStock;
 * receipts held for QC wait with StockPosted = 0 until SetQcStatus settles them, and CloseBatch
 * books whatever cost is left as a variance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using MelvinixDataLib;

namespace BravaZo.Data
{
    /// <summary>
    /// The production database layer: settings, plant lines, shifts, recipes, production orders, QC,
    /// downtime and the transaction ledger.
    ///
    /// Every decision about what a batch may do next is made against the order row locked under the
    /// transaction that changes it, from <see cref="ProductionRules"/> – never from the status a dialog was built on.
    /// </summary>
    public class ProductionStore
    {
        /// <summary>
        /// When this is null, Open falls back to DbConfig.MainConnectionString on every call, so a
        /// store built with the parameterless constructor always follows the main configured
        /// database.
        /// </summary>
        private readonly string _connectionString;

        /// <summary>The adjustment type that stock movements made by production are written with.</summary>
        public const string StockTransactionType = "PRODUCTION";

        /// <summary>
        /// Passes null on to the other constructor, which makes Open use
        /// DbConfig.MainConnectionString.
        /// </summary>
        public ProductionStore() : this(null) { }
        public ProductionStore(string connectionString) => _connectionString = connectionString;

        /// <summary>
        /// Each call builds and opens a new connection that the caller owns and disposes with
        /// using. InScope relies on a connection opened here, inside its scope, joining the ambient
        /// transaction; code that runs under an explicit SqlTransaction must pass that transaction
        /// to every command on the connection.
        /// </summary>
        private SqlConnection Open()
        {
            SqlConnection cn = new SqlConnection(_connectionString ?? DbConfig.MainConnectionString);
            cn.Open();
            return cn;
        }

        // ------------------------------------------------------------------ settings

        public ProdSettings GetSettings()
        {
            // Reads without a transaction. When the settings row with Id 1 is missing,
            // ReadSettings returns a new ProdSettings with its defaults rather than null, so
            // callers never have to check for null.
            using (SqlConnection cn = Open())
                return ReadSettings(cn, null);
        }

        /// <summary>
        /// Validates the three fields that batch numbering depends on, then overwrites the single
        /// settings row with Id 1. The count of rows changed isn't read, so the update returns
        /// normally whether or not that row exists.
        /// </summary>
        public void SaveSettings(ProdSettings s)
        {
            if (s == null) throw new ArgumentNullException("s");
            if (string.IsNullOrWhiteSpace(s.OrderPrefix)) throw new ArgumentException("The batch order prefix can't be blank.");
            // Zero and negative values are refused, so TakeOrderNumber always starts from a number
            // of 1 or more, for example 1 giving the suffix 000001.
            if (s.NextOrderNumber < 1) throw new ArgumentException("The next order number must be 1 or more.");
            if (string.IsNullOrWhiteSpace(s.BatchFormat)) throw new ArgumentException("The batch number format can't be blank.");

            // Every optional warehouse and account goes through DbText, so a blank or
            // whitespace-only entry is stored as NULL rather than as an empty string. ReadSettings
            // reads those columns back through Str, which returns null for them.
            const string sql = "UPDATE dbo.ProdSettings SET OrderPrefix = @prefix, NextOrderNumber = @next, "
                             + "BatchFormat = @fmt, DefaultWarehouse = @wh, RawMaterialWarehouse = @rawwh, "
                             + "DefaultLabourRate = @rate, RequireQcRelease = @qc, WipAccount = @wip, "
                             + "LabourRecoveryAccount = @lab, OverheadRecoveryAccount = @ovh, "
                             + "VarianceAccount = @var, RejectAccount = @rej WHERE Id = 1";
            using (SqlConnection cn = Open())
            using (SqlCommand cmd = new SqlCommand(sql, cn))
            {
                // The prefix and format are trimmed before they are stored; TakeOrderNumber and
                // NextBatchNumber use the stored text exactly as it is.
                cmd.Parameters.Add("@prefix", SqlDbType.NVarChar, 10).Value = s.OrderPrefix.Trim();
                cmd.Parameters.Add("@next", SqlDbType.Int).Value = s.NextOrderNumber;
                cmd.Parameters.Add("@fmt", SqlDbType.NVarChar, 30).Value = s.BatchFormat.Trim();
                cmd.Parameters.Add("@wh", SqlDbType.NVarChar, 30).Value = DbText(s.DefaultWarehouse);
                cmd.Parameters.Add("@rawwh", SqlDbType.NVarChar, 30).Value = DbText(s.RawMaterialWarehouse);
                cmd.Parameters.Add("@rate", SqlDbType.Float).Value = s.DefaultLabourRate;
                cmd.Parameters.Add("@qc", SqlDbType.Bit).Value = s.RequireQcRelease;
                cmd.Parameters.Add("@wip", SqlDbType.NVarChar, 30).Value = DbText(s.WipAccount);
                cmd.Parameters.Add("@lab", SqlDbType.NVarChar, 30).Value = DbText(s.LabourRecoveryAccount);
                cmd.Parameters.Add("@ovh", SqlDbType.NVarChar, 30).Value = DbText(s.OverheadRecoveryAccount);
                cmd.Parameters.Add("@var", SqlDbType.NVarChar, 30).Value = DbText(s.VarianceAccount);
                cmd.Parameters.Add("@rej", SqlDbType.NVarChar, 30).Value = DbText(s.RejectAccount);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Accepts a transaction so CreateBatch can read the settings under its serializable
        /// transaction. Other callers pass null: either they have no transaction, or they run
        /// inside InScope, where the enlisted connection carries the ambient transaction. Prefix,
        /// next number, format, labour rate and the QC flag are read with getters that don't accept
        /// NULL; the warehouses and accounts are read through Str and may come back null.
        /// </summary>
        private static ProdSettings ReadSettings(SqlConnection cn, SqlTransaction tx)
        {
            const string sql = "SELECT OrderPrefix, NextOrderNumber, BatchFormat, DefaultWarehouse, "
                             + "RawMaterialWarehouse, DefaultLabourRate, RequireQcRelease, WipAccount, "
                             + "LabourRecoveryAccount, OverheadRecoveryAccount, VarianceAccount, RejectAccount "
                             + "FROM dbo.ProdSettings WHERE Id = 1";
            using (SqlCommand cmd = new SqlCommand(sql, cn, tx))
            using (SqlDataReader r = cmd.ExecuteReader())
            {
                var s = new ProdSettings();
                // With no row, the defaults of a new ProdSettings are returned instead of
                // throwing.
                if (!r.Read()) return s;
                s.OrderPrefix = r.GetString(0);
                s.NextOrderNumber = r.GetInt32(1);
                s.BatchFormat = r.GetString(2);
                s.DefaultWarehouse = Str(r, 3);
                s.RawMaterialWarehouse = Str(r, 4);
                s.DefaultLabourRate = r.GetDouble(5);
                s.RequireQcRelease = r.GetBoolean(6);
                s.WipAccount = Str(r, 7);
                s.LabourRecoveryAccount = Str(r, 8);
                s.OverheadRecoveryAccount = Str(r, 9);
                s.VarianceAccount = Str(r, 10);
                s.RejectAccount = Str(r, 11);
                return s;
            }
        }

        // ------------------------------------------------------------------ plant lines

        public List<PlantLine> GetPlantLines(bool includeInactive)
        {
            // The WHERE clause is added only when inactive lines are to be hidden. Results are
            // always sorted by Code.
            string sql = "SELECT Id, Code, Name, LineKind, RatedUnitsPerHour, CostPerHour, CrewSize, "
                             + "Warehouse, Active, Notes FROM dbo.ProdPlantLine "
                             + (includeInactive ? "" : "WHERE Active = 1 ")
                             + "ORDER BY Code";
            var list = new List<PlantLine>();
            using (SqlConnection cn = Open())
            using (SqlCommand cmd = new SqlCommand(sql, cn))
            using (SqlDataReader r = cmd.ExecuteReader())
                while (r.Read())
                    list.Add(new PlantLine
                    {
                        Id = r.GetInt32(0),
                        Code = r.GetString(1),
                        Name = r.GetString(2),
                        LineKind = Str(r, 3),
                        RatedUnitsPerHour = r.GetDouble(4),
                        CostPerHour = r.GetDouble(5),
                        CrewSize = r.GetInt32(6),
                        Warehouse = Str(r, 7),
                        Active = r.GetBoolean(8),
                        Notes = Str(r, 9)
                    });
            return list;
        }

        /// <summary>Saves a line; returns its id (a new one is given its id).</summary>
        public int SavePlantLine(PlantLine line)
        {
            // Saves a plant line. An Id of 0 inserts a new row and returns SCOPE_IDENTITY cast to
            // int. Any other Id runs the update, which returns @id as it was given, even when no
            // row has that id.
            if (line == null) throw new ArgumentNullException("line");
            if (string.IsNullOrWhiteSpace(line.Code)) throw new ArgumentException("Give the line a code.");
            // The trimmed code is limited to 10 characters, the same size as the @code parameter,
            // so a longer code is refused here rather than stored in part.
            if (line.Code.Trim().Length > 10) throw new ArgumentException("The line code can be at most 10 characters.");
            if (string.IsNullOrWhiteSpace(line.Name)) throw new ArgumentException("Give the line a name.");
            // Zero is allowed for all three values. A rated speed of 0 stops CreateBatch from
            // estimating a planned end from speed, and a cost per hour of 0 means no line-time
            // overhead lines are made for stages run on this line.
            if (line.RatedUnitsPerHour < 0 || line.CostPerHour < 0 || line.CrewSize < 0)
                throw new ArgumentException("Speed, cost and crew size can't be negative.");

            const string insert = "INSERT INTO dbo.ProdPlantLine (Code, Name, LineKind, RatedUnitsPerHour, "
                                + "CostPerHour, CrewSize, Warehouse, Active, Notes) VALUES (@code, @name, @kind, "
                                + "@rated, @cost, @crew, @wh, @active, @notes); SELECT CAST(SCOPE_IDENTITY() AS int);";
            const string update = "UPDATE dbo.ProdPlantLine SET Code = @code, Name = @name, LineKind = @kind, "
                                + "RatedUnitsPerHour = @rated, CostPerHour = @cost, CrewSize = @crew, "
                                + "Warehouse = @wh, Active = @active, Notes = @notes WHERE Id = @id; SELECT @id;";

            using (SqlConnection cn = Open())
            using (SqlCommand cmd = new SqlCommand(line.Id == 0 ? insert : update, cn))
            {
                // @id is always added; the insert text simply never refers to it.
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = line.Id;
                cmd.Parameters.Add("@code", SqlDbType.NVarChar, 10).Value = line.Code.Trim();
                cmd.Parameters.Add("@name", SqlDbType.NVarChar, 100).Value = line.Name.Trim();
                cmd.Parameters.Add("@kind", SqlDbType.NVarChar, 30).Value = DbText(line.LineKind);
                cmd.Parameters.Add("@rated", SqlDbType.Float).Value = line.RatedUnitsPerHour;
                cmd.Parameters.Add("@cost", SqlDbType.Float).Value = line.CostPerHour;
                cmd.Parameters.Add("@crew", SqlDbType.Int).Value = line.CrewSize;
                cmd.Parameters.Add("@wh", SqlDbType.NVarChar, 30).Value = DbText(line.Warehouse);
                cmd.Parameters.Add("@active", SqlDbType.Bit).Value = line.Active;
                cmd.Parameters.Add("@notes", SqlDbType.NVarChar, -1).Value = DbText(line.Notes);
                return (int)cmd.ExecuteScalar();
            }
        }

        // ------------------------------------------------------------------ shift patterns

        public List<ProdShift> GetShifts(bool includeInactive)
        {
            // Shifts are sorted by start time; the WHERE clause is added only when inactive shifts
            // are to be hidden.
            string sql = "SELECT Id, Name, StartTime, EndTime, Active FROM dbo.ProdShift "
                             + (includeInactive ? "" : "WHERE Active = 1 ")
                             + "ORDER BY StartTime";
            var list = new List<ProdShift>();
            using (SqlConnection cn = Open())
            using (SqlCommand cmd = new SqlCommand(sql, cn))
            using (SqlDataReader r = cmd.ExecuteReader())
                while (r.Read())
                    list.Add(new ProdShift
                    {
                        Id = r.GetInt32(0),
                        Name = r.GetString(1),
                        StartTime = r.GetTimeSpan(2),
                        EndTime = r.GetTimeSpan(3),
                        Active = r.GetBoolean(4)
                    });
            return list;
        }

        public int SaveShift(ProdShift shift)
        {
            if (shift == null) throw new ArgumentNullException("shift");
            if (string.IsNullOrWhiteSpace(shift.Name)) throw new ArgumentException("Give the shift a name.");
            // Only equal start and end times are refused. An end earlier than the start, such as
            // 22:00 to 06:00, is accepted.
            if (shift.StartTime == shift.EndTime) throw new ArgumentException("A shift must start and end at different times.");

            // As with plant lines, an Id of 0 inserts and returns the new identity, and any other
            // Id updates and returns that Id unchanged.
            const string insert = "INSERT INTO dbo.ProdShift (Name, StartTime, EndTime, Active) VALUES "
                                + "(@name, @start, @end, @active); SELECT CAST(SCOPE_IDENTITY() AS int);";
            const string update = "UPDATE dbo.ProdShift SET Name = @name, StartTime = @start, EndTime = @end, "
                                + "Active = @active WHERE Id = @id; SELECT @id;";
            using (SqlConnection cn = Open())
            using (SqlCommand cmd = new SqlCommand(shift.Id == 0 ? insert : update, cn))
            {
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = shift.Id;
                cmd.Parameters.Add("@name", SqlDbType.NVarChar, 30).Value = shift.Name.Trim();
                cmd.Parameters.Add("@start", SqlDbType.Time).Value = shift.StartTime;
                cmd.Parameters.Add("@end", SqlDbType.Time).Value = shift.EndTime;
                cmd.Parameters.Add("@active", SqlDbType.Bit).Value = shift.Active;
                return (int)cmd.ExecuteScalar();
            }
        }

        // ------------------------------------------------------------------ recipe defaults

        /// <summary>
        /// Cost an item into a recipe line: the last received cost if there is one, else the standard cost.
        /// </summary>
        private static double ItemCost(SqlConnection cn, SqlTransaction tx, string partNumber)
        {
            // A blank part number costs 0 without a query. NULLIF turns a last received cost of 0
            // into NULL, so COALESCE falls through to the standard cost and then to 0. For
            // example, LastReceivedCost 0 and StandardCost 2.40 give 2.40; LastReceivedCost 2.55
            // gives 2.55 whatever the standard cost is.
            if (string.IsNullOrWhiteSpace(partNumber)) return 0;
            const string sql = "SELECT TOP 1 COALESCE(NULLIF(LastReceivedCost, 0), StandardCost, 0) "
                             + "FROM dbo.Inventory WHERE PartNumber = @p";
            using (SqlCommand cmd = new SqlCommand(sql, cn, tx))
            {
                cmd.Parameters.Add("@p", SqlDbType.NVarChar, 30).Value = partNumber.Trim();
                object v = cmd.ExecuteScalar();
                return v == null || v == DBNull.Value ? 0 : Convert.ToDouble(v);
            }
        }

        /// <summary>
        /// Returns null when the part isn't found or has no description, so callers can chain a
        /// fallback with ??. A null part number is searched as an empty string.
        /// </summary>
        private static string ItemDescription(SqlConnection cn, SqlTransaction tx, string partNumber)
        {
            const string sql = "SELECT TOP 1 Description FROM dbo.Inventory WHERE PartNumber = @p";
            using (SqlCommand cmd = new SqlCommand(sql, cn, tx))
            {
                cmd.Parameters.Add("@p", SqlDbType.NVarChar, 30).Value = (partNumber ?? "").Trim();
                object v = cmd.ExecuteScalar();
                return v == null || v == DBNull.Value ? null : (string)v;
            }
        }

        /// <summary>
        /// Str, Date, Int and Dbl return null when the column is DBNull. The plain Get calls
        /// elsewhere are used only for columns the readers treat as always filled.
        /// </summary>
        private static string Str(SqlDataReader r, int i) => r.IsDBNull(i) ? null : r.GetString(i);

        private static DateTime? Date(SqlDataReader r, int i) => r.IsDBNull(i) ? (DateTime?)null : r.GetDateTime(i);

        private static int? Int(SqlDataReader r, int i) => r.IsDBNull(i) ? (int?)null : r.GetInt32(i);

        private static double? Dbl(SqlDataReader r, int i) => r.IsDBNull(i) ? (double?)null : r.GetDouble(i);

        /// <summary>
        /// Blank or whitespace-only text becomes DBNull, and any other text is trimmed; this keeps
        /// optional text columns NULL rather than empty.
        /// </summary>
        private static object DbText(string s) => string.IsNullOrWhiteSpace(s) ? (object)DBNull.Value : s.Trim();

        /// <summary>
        /// Turns a nullable value into its value, or DBNull when it has none, so optional ids,
        /// dates and numbers can be bound as parameters.
        /// </summary>
        private static object DbVal<T>(T? v) where T : struct => v == null ? (object)DBNull.Value : v.Value;

        /// <summary>
        /// Null passes through unchanged. Longer text keeps only its first max characters, so it
        /// fits the parameter size. For example, "Line time: " followed by a 95-character line name
        /// is 106 characters and is cut to 100.
        /// </summary>
        private static string Truncate(string s, int max) => s != null && s.Length > max ? s.Substring(0, max) : s;

        // ------------------------------------------------------------------ orders

        private const string OrderListSql =
            "SELECT TOP 5000 o.Id, o.OrderNumber, o.BatchNumber, o.PartNumber, o.Description, pl.Code, "
          + "o.Status, o.QcStatus, o.PlannedQty, o.GoodQty, o.RejectQty, o.PlannedStart, o.ExpiryDate, "
          + "o.MaterialCost + o.PackagingCost + o.LabourCost + o.OverheadCost - o.ByProductCredit, "
          + "o.MaterialCost + o.PackagingCost + o.LabourCost + o.OverheadCost - o.ByProductCredit - o.ReceivedValue "
          + "FROM dbo.ProdOrder o LEFT JOIN dbo.ProdPlantLine pl ON pl.Id = o.LineId ";

        /// <summary>
        /// Lists batches through OrderListSql, which works out two values in SQL. TotalCost is
        /// material plus packaging plus labour plus overhead, minus the by-product credit. WipValue
        /// is that total minus the value already received. For example, material 200, labour 150,
        /// credit 20 and received 300 give a total of 330 and a WIP value of 30. The list is capped
        /// at the first 5000 rows.
        /// </summary>
        public List<ProdOrderListItem> GetOrders(bool includeFinished)
        {
            // "Not finished" means Planned, Released, Running or OnHold. The CASE puts orders
            // without a planned start after every order that has one; the order number breaks
            // ties.
            string sql = OrderListSql
                       + (includeFinished ? "" : "WHERE o.Status IN (N'Planned', N'Released', N'Running', N'OnHold') ")
                       + "ORDER BY CASE WHEN o.PlannedStart IS NULL THEN 1 ELSE 0 END, o.PlannedStart, o.OrderNumber";
            return ReadOrderList(sql, null);
        }

        /// <summary>
        /// Returns every order with exactly that batch number (trimmed; null is searched as empty),
        /// in id order. It is a list because nothing in this query stops two orders sharing a batch
        /// number.
        /// </summary>
        public List<ProdOrderListItem> FindByBatchNumber(string batchNumber)
        {
            return ReadOrderList(OrderListSql + "WHERE o.BatchNumber = @b ORDER BY o.Id",
                cmd => cmd.Parameters.Add("@b", SqlDbType.NVarChar, 30).Value = (batchNumber ?? "").Trim());
        }

        /// <summary>
        /// The column indexes read below must match the select list of OrderListSql exactly, 0 to
        /// 14. addParams may be null when the SQL has no parameters.
        /// </summary>
        private List<ProdOrderListItem> ReadOrderList(string sql, Action<SqlCommand> addParams)
        {
            var list = new List<ProdOrderListItem>();
            using (SqlConnection cn = Open())
            using (SqlCommand cmd = new SqlCommand(sql, cn))
            {
                if (addParams != null) addParams(cmd);
                using (SqlDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                        list.Add(new ProdOrderListItem
                        {
                            Id = r.GetInt32(0),
                            OrderNumber = r.GetString(1),
                            BatchNumber = Str(r, 2),
                            PartNumber = r.GetString(3),
                            Description = Str(r, 4),
                            LineCode = Str(r, 5),
                            Status = r.GetString(6),
                            QcStatus = r.GetString(7),
                            PlannedQty = r.GetDouble(8),
                            GoodQty = r.GetDouble(9),
                            RejectQty = r.GetDouble(10),
                            PlannedStart = Date(r, 11),
                            ExpiryDate = Date(r, 12),
                            TotalCost = r.GetDouble(13),
                            WipValue = r.GetDouble(14)
                        });
            }
            return list;
        }

        /// <summary>Everything you need to look one batch up, including its stages and any unplanned lines.</summary>
        public ProdOrder GetOrder(int id)
        {
            // Builds the full batch in three queries on one connection: the header, then its
            // stages, then its lines. Each reader is disposed before the next command runs,
            // because a connection without multiple active result sets can have only one reader
            // open. A missing order returns null before stages or lines are read.
            const string sql = "SELECT Id, OrderNumber, BatchNumber, RecipeId, ParentOrderId, PartNumber, "
                             + "Description, LineId, Warehouse, PlannedQty, GoodQty, RejectQty, Status, "
                             + "QcStatus, CurrentStageNo, CustomerNumber, Reference, PlannedStart, PlannedEnd, "
                             + "DueDate, StartedDate, CompletedDate, ProductionDate, ExpiryDate, MaterialCost, "
                             + "PackagingCost, LabourCost, OverheadCost, ByProductCredit, ReceivedValue, "
                             + "QcReleasedBy, QcReleasedDate, Notes, CreatedBy, CreatedDate, ClosedBy, "
                             + "ClosedDate, VarianceValue FROM dbo.ProdOrder WHERE Id = @id";
            using (SqlConnection cn = Open())
            {
                ProdOrder o;
                using (SqlCommand cmd = new SqlCommand(sql, cn))
                {
                    cmd.Parameters.Add("@id", SqlDbType.Int).Value = id;
                    using (SqlDataReader r = cmd.ExecuteReader())
                    {
                        if (!r.Read()) return null;
                        o = new ProdOrder
                        {
                            Id = r.GetInt32(0),
                            OrderNumber = r.GetString(1),
                            BatchNumber = Str(r, 2),
                            RecipeId = Int(r, 3),
                            ParentOrderId = Int(r, 4),
                            PartNumber = r.GetString(5),
                            Description = Str(r, 6),
                            LineId = Int(r, 7),
                            Warehouse = Str(r, 8),
                            PlannedQty = r.GetDouble(9),
                            GoodQty = r.GetDouble(10),
                            RejectQty = r.GetDouble(11),
                            Status = r.GetString(12),
                            QcStatus = r.GetString(13),
                            CurrentStageNo = Int(r, 14),
                            CustomerNumber = Str(r, 15),
                            Reference = Str(r, 16),
                            PlannedStart = Date(r, 17),
                            PlannedEnd = Date(r, 18),
                            DueDate = Date(r, 19),
                            StartedDate = Date(r, 20),
                            CompletedDate = Date(r, 21),
                            ProductionDate = Date(r, 22),
                            ExpiryDate = Date(r, 23),
                            MaterialCost = r.GetDouble(24),
                            PackagingCost = r.GetDouble(25),
                            LabourCost = r.GetDouble(26),
                            OverheadCost = r.GetDouble(27),
                            ByProductCredit = r.GetDouble(28),
                            ReceivedValue = r.GetDouble(29),
                            QcReleasedBy = Str(r, 30),
                            QcReleasedDate = Date(r, 31),
                            Notes = Str(r, 32),
                            CreatedBy = r.GetString(33),
                            CreatedDate = r.GetDateTime(34),
                            ClosedBy = Str(r, 35),
                            ClosedDate = Date(r, 36),
                            VarianceValue = r.GetDouble(37)
                        };
                    }
                }
                // Stages come back in StageNo order, which is the order that CurrentStageNo and
                // FinishStage's "next stage" logic follow.
                const string stageSql = "SELECT Id, StageNo, Name, LineId, Status, StdHours, ActualHours, "
                                      + "StartedDate, StartedBy, CompletedDate, CompletedBy FROM dbo.ProdOrderStage "
                                      + "WHERE OrderId = @id ORDER BY StageNo";
                using (SqlCommand cmd = new SqlCommand(stageSql, cn))
                {
                    cmd.Parameters.Add("@id", SqlDbType.Int).Value = id;
                    using (SqlDataReader r = cmd.ExecuteReader())
                        while (r.Read())
                            o.Stages.Add(new ProdOrderStage
                            {
                                Id = r.GetInt32(0),
                                OrderId = id,
                                StageNo = r.GetInt32(1),
                                Name = r.GetString(2),
                                LineId = Int(r, 3),
                                Status = r.GetString(4),
                                StdHours = r.GetDouble(5),
                                ActualHours = r.GetDouble(6),
                                StartedDate = Date(r, 7),
                                StartedBy = Str(r, 8),
                                CompletedDate = Date(r, 9),
                                CompletedBy = Str(r, 10)
                            });
                }
                // ActualValue is the sum of every ledger value booked on the line. By-product
                // lines have the sign flipped, so their value shows as a credit. For example, a
                // by-product posting of 20 units at 1.00 stores a value of 20, and the line shows
                // -20. StandardUnitCost flips by-product lines in the same way.
                const string lineSql = "SELECT l.Id, l.LineType, l.StageNo, l.PartNumber, l.Description, l.Unit, "
                                     + "l.PlannedQty, l.ActualQty, l.UnitCost, l.LotTracked, l.SortOrder, "
                                     + "CASE WHEN l.LineType = N'ByProduct' THEN -1 ELSE 1 END "
                                     + "* (SELECT ISNULL(SUM(t.Value), 0) FROM dbo.ProdTransaction t WHERE t.OrderLineId = l.Id) "
                                     + "FROM dbo.ProdOrderLine l WHERE l.OrderId = @id ORDER BY l.SortOrder, l.Id";
                using (SqlCommand cmd = new SqlCommand(lineSql, cn))
                {
                    cmd.Parameters.Add("@id", SqlDbType.Int).Value = id;
                    using (SqlDataReader r = cmd.ExecuteReader())
                        while (r.Read())
                            o.Lines.Add(new ProdOrderLine
                            {
                                Id = r.GetInt32(0),
                                OrderId = id,
                                LineType = r.GetString(1),
                                StageNo = Int(r, 2),
                                PartNumber = Str(r, 3),
                                Description = Str(r, 4),
                                Unit = Str(r, 5),
                                PlannedQty = r.GetDouble(6),
                                ActualQty = r.GetDouble(7),
                                UnitCost = r.GetDouble(8),
                                LotTracked = r.GetBoolean(9),
                                SortOrder = r.GetInt32(10),
                                ActualValue = r.GetDouble(11)
                            });
                }
                return o;
            }
        }

        /// <summary>
        /// Creates a production order for a quantity of a recipe, taking its BOM, stages, waste and the
        /// standard cost per unit, and a batch number from the format. Returns the id.
        /// </summary>
        public int CreateBatch(NewBatch batch, string user)
        {
            // Creates a batch from a recipe. A quantity of 0 or less is refused before any
            // connection is opened, since it would scale every stage and line to nothing.
            if (batch == null) throw new ArgumentNullException("batch");
            if (batch.Qty <= 0) throw new ArgumentException("The quantity to make must be more than 0.");

            const string orderInsert = "INSERT INTO dbo.ProdOrder (OrderNumber, BatchNumber, RecipeId, "
                                     + "ParentOrderId, PartNumber, Description, LineId, Warehouse, PlannedQty, "
                                     + "Status, QcStatus, CurrentStageNo, CustomerNumber, Reference, "
                                     + "PlannedStart, PlannedEnd, DueDate, ProductionDate, ExpiryDate, CreatedBy) "
                                     + "VALUES (@num, @batch, @rid, @parent, @part, @desc, @line, @wh, @qty, "
                                     + "N'Planned', N'Pending', @stage, @cust, @ref, @start, @end, @due, @pdate, "
                                     + "@expiry, @user); SELECT CAST(SCOPE_IDENTITY() AS int);";
            const string stageInsert = "INSERT INTO dbo.ProdOrderStage (OrderId, StageNo, Name, LineId, StdHours) "
                                     + "VALUES (@oid, @no, @name, @line, @hours)";

            using (SqlConnection cn = Open())
            using (SqlTransaction tx = cn.BeginTransaction(IsolationLevel.Serializable))
            {
                // The recipe is read inside the same transaction. A recipe that has been deleted
                // or set inactive since the dialog opened is refused.
                ProdRecipe recipe = ReadRecipe(cn, tx, batch.RecipeId);
                if (recipe == null) throw new InvalidOperationException("That recipe no longer exists.");
                if (!recipe.Active) throw new InvalidOperationException("That recipe is inactive.");
                ProdSettings s = ReadSettings(cn, tx);
                // All plant lines are loaded, active or not, because ReadPlantLines doesn't filter
                // on Active. Both the batch's line and each stage's own line are looked up in this
                // dictionary.
                Dictionary<int, PlantLine> lines = ReadPlantLines(cn, tx);

                // A line chosen for the batch wins over the recipe's default line. Having no line
                // at all is allowed, but an id that no longer matches a row is refused.
                int? lineId = batch.LineId ?? recipe.DefaultLineId;
                PlantLine line = lineId != null && lines.ContainsKey(lineId.Value) ? lines[lineId.Value] : null;
                if (lineId != null && line == null)
                    throw new InvalidOperationException("That plant line no longer exists.");

                // The production date is the date part of the planned start, or today when no
                // start is given. It drives the day count used by NextBatchNumber, the batch
                // number itself and the expiry date.
                DateTime productionDate = (batch.PlannedStart ?? DateTime.Today).Date;
                // The order number is taken first. Its counter increment only becomes permanent if
                // the whole batch commits.
                string orderNumber = TakeOrderNumber(cn, tx);
                string batchNumber = NextBatchNumber(cn, tx, s.BatchFormat, line, productionDate);
                // BatchNumbers.Expiry gets the production date and the recipe's shelf life; its
                // result may be null, and a null is stored as NULL.
                DateTime? expiry = BatchNumbers.Expiry(productionDate, recipe.ShelfLifeDays);

                // The item's inventory description is used when there is one; otherwise the recipe
                // name is used.
                string description = ItemDescription(cn, tx, recipe.PartNumber) ?? recipe.Name;
                // The warehouse is chosen in this order: the one given for the batch, then the
                // plant line's own warehouse, then the default from settings. It can end up null,
                // and is then stored as NULL.
                string warehouse = !string.IsNullOrWhiteSpace(batch.Warehouse) ? batch.Warehouse.Trim()
                                 : !string.IsNullOrWhiteSpace(line?.Warehouse) ? line.Warehouse
                                 : s.DefaultWarehouse;

                // Where the batch currently is: the first stage that has to be worked.
                int? firstStage = recipe.Stages.Count > 0 ? recipe.Stages.Min(st => st.StageNo) : (int?)null;

                // The recipe's quantities are written for OutputQty units, and ValidateRecipe
                // keeps OutputQty above 0. For example, a 500-unit batch of a recipe that makes
                // 200 gives a factor of 2.5.
                double factor = batch.Qty / recipe.OutputQty;

                // The planned end follows from the stage hours, or failing those from the line's rated speed.
                DateTime? plannedEnd = null;
                // A planned end is only worked out when a planned start was given.
                if (batch.PlannedStart != null)
                {
                    // The recipe's total stage hours are scaled by the factor. For example, stages
                    // of 1 and 2 hours at a factor of 2.5 give 7.5 hours, so a start at 08:00 ends
                    // at 15:30.
                    double hours = recipe.Stages.Sum(st => st.StdHours) * factor;
                    // With no stage hours, the line's rated speed is used instead: 500 units at
                    // 100 units an hour gives 5 hours. With neither, the planned end stays null.
                    if (hours <= 0 && line != null && line.RatedUnitsPerHour > 0)
                        hours = batch.Qty / line.RatedUnitsPerHour;
                    if (hours > 0)
                        plannedEnd = batch.PlannedStart.Value.AddHours(hours);
                }

                int orderId;
                // The order starts as Planned with QC Pending, and the current stage is the lowest
                // stage number, or NULL when the recipe has no stages.
                using (SqlCommand cmd = new SqlCommand(orderInsert, cn, tx))
                {
                    cmd.Parameters.Add("@num", SqlDbType.NVarChar, 20).Value = orderNumber;
                    cmd.Parameters.Add("@batch", SqlDbType.NVarChar, 30).Value = batchNumber;
                    cmd.Parameters.Add("@rid", SqlDbType.Int).Value = recipe.Id;
                    // The parent order id is stored as given; it isn't looked up here.
                    cmd.Parameters.Add("@parent", SqlDbType.Int).Value = DbVal(batch.ParentOrderId);
                    cmd.Parameters.Add("@part", SqlDbType.NVarChar, 30).Value = recipe.PartNumber;
                    cmd.Parameters.Add("@desc", SqlDbType.NVarChar, 100).Value = DbText(Truncate(description, 100));
                    cmd.Parameters.Add("@line", SqlDbType.Int).Value = DbVal(lineId);
                    cmd.Parameters.Add("@wh", SqlDbType.NVarChar, 30).Value = DbText(warehouse);
                    cmd.Parameters.Add("@qty", SqlDbType.Float).Value = batch.Qty;
                    cmd.Parameters.Add("@stage", SqlDbType.Int).Value = DbVal(firstStage);
                    cmd.Parameters.Add("@cust", SqlDbType.NVarChar, 30).Value = DbText(batch.CustomerNumber);
                    cmd.Parameters.Add("@ref", SqlDbType.NVarChar, 50).Value = DbText(batch.Reference);
                    cmd.Parameters.Add("@start", SqlDbType.DateTime).Value = DbVal(batch.PlannedStart);
                    cmd.Parameters.Add("@end", SqlDbType.DateTime).Value = DbVal(plannedEnd);
                    cmd.Parameters.Add("@due", SqlDbType.DateTime).Value = DbVal(batch.DueDate);
                    cmd.Parameters.Add("@pdate", SqlDbType.Date).Value = productionDate;
                    cmd.Parameters.Add("@expiry", SqlDbType.Date).Value = DbVal(expiry);
                    cmd.Parameters.Add("@user", SqlDbType.NVarChar, 50).Value = user ?? "";
                    orderId = (int)cmd.ExecuteScalar();
                }

                // Each recipe stage is copied with its standard hours scaled by the factor. A
                // stage without its own line falls back to the batch's line.
                foreach (ProdRecipeStage st in recipe.Stages)
                    using (SqlCommand cmd = new SqlCommand(stageInsert, cn, tx))
                    {
                        cmd.Parameters.Add("@oid", SqlDbType.Int).Value = orderId;
                        cmd.Parameters.Add("@no", SqlDbType.Int).Value = st.StageNo;
                        cmd.Parameters.Add("@name", SqlDbType.NVarChar, 100).Value = st.Name;
                        cmd.Parameters.Add("@line", SqlDbType.Int).Value = DbVal(st.LineId ?? lineId);
                        cmd.Parameters.Add("@hours", SqlDbType.Float).Value = st.StdHours * factor;
                        cmd.ExecuteNonQuery();
                    }

                int sort = 0;
                foreach (ProdRecipeLine l in recipe.Lines)
                {
                    // Unit cost is decided by line type. Material, packaging and by-product lines
                    // use the recipe's fixed cost if it has one, otherwise the item's current cost
                    // from ItemCost. Labour uses the recipe cost, else the default labour rate, so
                    // a labour line with no cost and a rate of 15 is planned at 15. Overhead uses
                    // the recipe cost or 0.
                    double unitCost = ProdLineType.IsStockItem(l.LineType)
                        ? (l.UnitCost ?? ItemCost(cn, tx, l.PartNumber))
                        : (l.LineType == "Labour" ? (l.UnitCost ?? s.DefaultLabourRate) : (l.UnitCost ?? 0));

                    // A line without its own description borrows the item's description; a line
                    // with neither keeps a null description.
                    string lineDescription = l.Description;
                    if (string.IsNullOrWhiteSpace(lineDescription) && !string.IsNullOrWhiteSpace(l.PartNumber))
                        lineDescription = ItemDescription(cn, tx, l.PartNumber);

                    // The planned quantity comes from l.QtyFor, given the batch quantity and the
                    // recipe's output quantity. Sort numbers run from 0 in recipe order and carry
                    // on into the line-time lines below.
                    InsertOrderLine(cn, tx, orderId, l.LineType, l.StageNo, l.PartNumber, lineDescription,
                        l.Unit, l.QtyFor(batch.Qty, recipe.OutputQty), unitCost, l.LotTracked, sort++);
                }

                // Plant-line time for the run: stage hours times the line's hourly cost, as an overhead
                // line of its own per stage.
                foreach (ProdRecipeStage st in recipe.Stages)
                {
                    // Each stage is charged to its own line, or failing that the batch's line. A
                    // stage with no known line, a line with no cost per hour, or no time is
                    // skipped. For example, 10 scaled hours on a line costing 45 an hour gives an
                    // overhead line of 10 h at 45, planned at 450.
                    int? stageLineId = st.LineId ?? lineId;
                    if (stageLineId == null || !lines.ContainsKey(stageLineId.Value)) continue;
                    PlantLine stageLine = lines[stageLineId.Value];
                    double time = st.StdHours * factor;
                    if (stageLine.CostPerHour <= 0 || time <= 0) continue;
                    InsertOrderLine(cn, tx, orderId, "Overhead", st.StageNo, null,
                        Truncate("Line time: " + stageLine.Name, 100), "h", time,
                        stageLine.CostPerHour, false, sort++);
                }

                // Only now do the order number, the order, its stages and its lines become
                // permanent together.
                tx.Commit();
                return orderId;
            }
        }

        /// <summary>
        /// Inserts one planned line. Takes a transaction because CreateBatch uses an explicit one.
        /// Post passes null, because it runs inside InScope, where the connection carries the
        /// ambient transaction instead. ActualQty isn't set here; postings add to it later through
        /// AddToLine.
        /// </summary>
        private static void InsertOrderLine(SqlConnection cn, SqlTransaction tx, int orderId, string lineType,
            int? stageNo, string partNumber, string description, string unit, double qty, double unitCost,
            bool lotTracked, int sort)
        {
            const string sql = "INSERT INTO dbo.ProdOrderLine (OrderId, LineType, StageNo, PartNumber, "
                             + "Description, Unit, PlannedQty, UnitCost, LotTracked, SortOrder) VALUES "
                             + "(@oid, @type, @stage, @part, @desc, @unit, @qty, @cost, @lot, @sort)";
            using (SqlCommand cmd = new SqlCommand(sql, cn, tx))
            {
                cmd.Parameters.Add("@oid", SqlDbType.Int).Value = orderId;
                cmd.Parameters.Add("@type", SqlDbType.NVarChar, 20).Value = lineType;
                cmd.Parameters.Add("@stage", SqlDbType.Int).Value = DbVal(stageNo);
                cmd.Parameters.Add("@part", SqlDbType.NVarChar, 30).Value = DbText(partNumber);
                cmd.Parameters.Add("@desc", SqlDbType.NVarChar, 100).Value = DbText(Truncate(description, 100));
                cmd.Parameters.Add("@unit", SqlDbType.NVarChar, 15).Value = DbText(unit);
                cmd.Parameters.Add("@qty", SqlDbType.Float).Value = qty;
                cmd.Parameters.Add("@cost", SqlDbType.Float).Value = unitCost;
                cmd.Parameters.Add("@lot", SqlDbType.Bit).Value = lotTracked;
                cmd.Parameters.Add("@sort", SqlDbType.Int).Value = sort;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Reads only the columns CreateBatch needs; LineKind, CrewSize, Active and Notes stay at
        /// their defaults in the objects it returns.
        /// </summary>
        private static Dictionary<int, PlantLine> ReadPlantLines(SqlConnection cn, SqlTransaction tx)
        {
            var result = new Dictionary<int, PlantLine>();
            const string sql = "SELECT Id, Code, Name, RatedUnitsPerHour, CostPerHour, Warehouse "
                             + "FROM dbo.ProdPlantLine";
            using (SqlCommand cmd = new SqlCommand(sql, cn, tx))
            using (SqlDataReader r = cmd.ExecuteReader())
                while (r.Read())
                    result[r.GetInt32(0)] = new PlantLine
                    {
                        Id = r.GetInt32(0),
                        Code = r.GetString(1),
                        Name = r.GetString(2),
                        RatedUnitsPerHour = r.GetDouble(3),
                        CostPerHour = r.GetDouble(4),
                        Warehouse = Str(r, 5)
                    };
            return result;
        }

        /// <summary>
        /// Takes the next order number from the settings row and increments it – atomically, so two users
        /// making a batch at once can't be handed the same number.
        /// </summary>
        private static string TakeOrderNumber(SqlConnection cn, SqlTransaction tx)
        {
            // OUTPUT deleted returns the values from before the increment. One statement therefore
            // both takes the current number and moves the row on to the next one, and the row
            // stays locked under the caller's transaction until it ends. For example, prefix PO
            // with NextOrderNumber 42 gives PO000042 and leaves the row at 43.
            const string sql = "UPDATE dbo.ProdSettings SET NextOrderNumber = NextOrderNumber + 1 "
                             + "OUTPUT deleted.OrderPrefix, deleted.NextOrderNumber WHERE Id = 1";
            string prefix;
            int no;
            while (true)
            {
                using (SqlCommand cmd = new SqlCommand(sql, cn, tx))
                using (SqlDataReader r = cmd.ExecuteReader())
                {
                    // Without the settings row there is no counter to take from, so no batch can
                    // be created.
                    if (!r.Read()) throw new InvalidOperationException("The production settings row is missing.");
                    prefix = r.GetString(0);
                    no = r.GetInt32(1);
                }
                // Someone may have typed an order number of this shape by hand before; skip past it rather
                // than fail the batch.
                string candidate = prefix + no.ToString("000000");
                // When the number already exists, for instance typed by hand, the loop takes the
                // next number and checks again, until it finds one that isn't used. The "000000"
                // format sets a minimum width, so numbers from 1,000,000 up print with seven
                // digits.
                using (SqlCommand cmd = new SqlCommand("SELECT COUNT(*) FROM dbo.ProdOrder WHERE OrderNumber = @n", cn, tx))
                {
                    cmd.Parameters.Add("@n", SqlDbType.NVarChar, 20).Value = candidate;
                    if ((int)cmd.ExecuteScalar() == 0) return candidate;
                }
            }
        }

        /// <summary>The next batch number for a line and day under the format, skipping any that are already used.</summary>
        private static string NextBatchNumber(SqlConnection cn, SqlTransaction tx, string format, PlantLine line,
            DateTime productionDate)
        {
            // {seq} counts batches already made that day on that line, +1.
            int seq;
            // Counts every order on that production date and line, cancelled ones included. A
            // batch without a line matches only orders that also have no line, because a NULL
            // LineId never equals @line. For example, two earlier batches on the line that day
            // give a seq of 3.
            const string countSql = "SELECT COUNT(*) FROM dbo.ProdOrder WHERE ProductionDate = @d "
                                  + "AND ((@line IS NULL AND LineId IS NULL) OR LineId = @line)";
            using (SqlCommand cmd = new SqlCommand(countSql, cn, tx))
            {
                cmd.Parameters.Add("@d", SqlDbType.Date).Value = productionDate;
                cmd.Parameters.Add("@line", SqlDbType.Int).Value = line == null ? (object)DBNull.Value : line.Id;
                seq = (int)cmd.ExecuteScalar() + 1;
            }

            // At most 1000 candidates are tried. Each one is checked against the batch numbers of
            // all orders, not only that day's, so a number reused from an earlier day is also
            // skipped.
            const int maxTries = 1000;
            for (int i = 0; i < maxTries; i++)
            {
                // BatchNumbers.Build gets the format, the line's code (null when the batch has no
                // line), the production date and the sequence number.
                string candidate = BatchNumbers.Build(format, line?.Code, productionDate, seq);
                using (SqlCommand cmd = new SqlCommand("SELECT COUNT(*) FROM dbo.ProdOrder WHERE BatchNumber = @b", cn, tx))
                {
                    cmd.Parameters.Add("@b", SqlDbType.NVarChar, 30).Value = candidate;
                    if ((int)cmd.ExecuteScalar() == 0) return candidate;
                }
                if ((format ?? "").Contains("{seq}") == false) break; // a format without {seq} can only give one number
                seq++;
            }
            // Reached when a format without {seq} gives a number that is already taken, or when
            // 1000 numbers in a row are all taken.
            throw new InvalidOperationException("No free batch number could be made from the format '" + format
                + "'. Add {seq} to the batch number format in the production settings.");
        }

        // ------------------------------------------------------------------ transactions

        public List<ProdTransaction> GetTransactions(int orderId)
        {
            // The ledger of one batch in the order it was booked; ties on CreatedDate are broken
            // by Id.
            return ReadTransactions("WHERE OrderId = @v ORDER BY CreatedDate, Id",
                cmd => cmd.Parameters.Add("@v", SqlDbType.Int).Value = orderId);
        }

        /// <summary>
        /// Finds every Issue of one supplier lot, across all batches, for tracing where a lot went.
        /// Only Issue rows match, so returns of the lot aren't listed. Null inputs are searched as
        /// empty strings.
        /// </summary>
        public List<ProdTransaction> GetIssuesOfLot(string partNumber, string lotNumber)
        {
            return ReadTransactions(
                "WHERE TransType = N'Issue' AND PartNumber = @p AND LotNumber = @v ORDER BY CreatedDate",
                cmd =>
                {
                    cmd.Parameters.Add("@p", SqlDbType.NVarChar, 30).Value = (partNumber ?? "").Trim();
                    cmd.Parameters.Add("@v", SqlDbType.NVarChar, 30).Value = (lotNumber ?? "").Trim();
                });
        }

        /// <summary>
        /// The where fragment is appended straight after the column list and must start with WHERE.
        /// Unlike ReadOrderList, addParams is always called, so it must not be null.
        /// </summary>
        private List<ProdTransaction> ReadTransactions(string where, Action<SqlCommand> addParams)
        {
            const string cols = "SELECT Id, OrderId, OrderLineId, TransType, StageNo, LineId, ShiftId, PartNumber, "
                              + "LotNumber, Warehouse, Qty, UnitCost, Value, StockPosted, LedgerPosted, Notes, "
                              + "CreatedBy, CreatedDate FROM dbo.ProdTransaction ";
            var list = new List<ProdTransaction>();
            using (SqlConnection cn = Open())
            using (SqlCommand cmd = new SqlCommand(cols + where, cn))
            {
                addParams(cmd);
                using (SqlDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                        list.Add(new ProdTransaction
                        {
                            Id = r.GetInt32(0),
                            OrderId = r.GetInt32(1),
                            OrderLineId = Int(r, 2),
                            TransType = r.GetString(3),
                            StageNo = Int(r, 4),
                            LineId = Int(r, 5),
                            ShiftId = Int(r, 6),
                            PartNumber = Str(r, 7),
                            LotNumber = Str(r, 8),
                            Warehouse = Str(r, 9),
                            Qty = r.GetDouble(10),
                            UnitCost = r.GetDouble(11),
                            Value = r.GetDouble(12),
                            StockPosted = r.GetBoolean(13),
                            LedgerPosted = r.GetBoolean(14),
                            Notes = Str(r, 15),
                            CreatedBy = r.GetString(16),
                            CreatedDate = r.GetDateTime(17)
                        });
            }
            return list;
        }

        /// <summary>
        /// Every result recorded against the batch, sorted by test date and then by id.
        /// </summary>
        public List<ProdQcResult> GetQcResults(int orderId)
        {
            var list = new List<ProdQcResult>();
            const string sql = "SELECT Id, OrderId, CheckId, Name, StageNo, SampleNo, Value, Passed, Notes, "
                             + "TestedBy, TestedDate FROM dbo.ProdQcResult WHERE OrderId = @id "
                             + "ORDER BY TestedDate, Id";
            using (SqlConnection cn = Open())
            using (SqlCommand cmd = new SqlCommand(sql, cn))
            {
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = orderId;
                using (SqlDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                        list.Add(new ProdQcResult
                        {
                            Id = r.GetInt32(0),
                            OrderId = r.GetInt32(1),
                            CheckId = Int(r, 2),
                            Name = r.GetString(3),
                            StageNo = Int(r, 4),
                            SampleNo = r.GetInt32(5),
                            Value = Dbl(r, 6),
                            Passed = r.GetBoolean(7),
                            Notes = Str(r, 8),
                            TestedBy = r.GetString(9),
                            TestedDate = r.GetDateTime(10)
                        });
            }
            return list;
        }

        /// <summary>
        /// Stores one result exactly as given. Nothing here checks that the order exists or is in a
        /// state to be tested, and Passed isn't worked out from the check's limits. The check id
        /// and stage may be null, and the notes are cut to 255 characters. TestedDate isn't
        /// supplied by this insert.
        /// </summary>
        public int AddQcResult(ProdQcResult result, string user)
        {
            if (result == null) throw new ArgumentNullException("result");
            if (string.IsNullOrWhiteSpace(result.Name)) throw new ArgumentException("Say which check this result is for.");
            if (result.SampleNo < 1) throw new ArgumentException("The sample number must be 1 or more.");
            using (SqlConnection cn = Open())
            using (SqlCommand cmd = new SqlCommand(
                "INSERT INTO dbo.ProdQcResult (OrderId, CheckId, Name, StageNo, SampleNo, Value, "
              + "Passed, Notes, TestedBy) VALUES (@oid, @check, @name, @stage, @sample, @value, "
              + "@passed, @notes, @user); SELECT CAST(SCOPE_IDENTITY() AS int);", cn))
            {
                cmd.Parameters.Add("@oid", SqlDbType.Int).Value = result.OrderId;
                cmd.Parameters.Add("@check", SqlDbType.Int).Value = DbVal(result.CheckId);
                cmd.Parameters.Add("@name", SqlDbType.NVarChar, 60).Value = result.Name.Trim();
                cmd.Parameters.Add("@stage", SqlDbType.Int).Value = DbVal(result.StageNo);
                cmd.Parameters.Add("@sample", SqlDbType.Int).Value = result.SampleNo;
                cmd.Parameters.Add("@value", SqlDbType.Float).Value = DbVal(result.Value);
                cmd.Parameters.Add("@passed", SqlDbType.Bit).Value = result.Passed;
                cmd.Parameters.Add("@notes", SqlDbType.NVarChar, 255).Value = DbText(Truncate(result.Notes, 255));
                cmd.Parameters.Add("@user", SqlDbType.NVarChar, 50).Value = user ?? "";
                return (int)cmd.ExecuteScalar();
            }
        }

        public List<ProdDowntime> GetDowntime(int? lineId, DateTime from, DateTime to)
        {
            // A stop is included when it overlaps the window: it starts before @to, and it ends
            // after @from, or is still open, with the server's current time standing in for its
            // end. For a window of 08:00 to 16:00, a stop from 07:30 to 08:15 is included, as is
            // an open stop from 15:00; a stop starting at 16:00 is not. A null line id includes
            // every line.
            return ReadDowntime(
                "WHERE StartTime < @to AND ISNULL(EndTime, GETDATE()) > @from "
              + "AND (@line IS NULL OR LineId = @line) ORDER BY StartTime",
                cmd =>
                {
                    cmd.Parameters.Add("@line", SqlDbType.Int).Value = DbVal(lineId);
                    cmd.Parameters.Add("@from", SqlDbType.DateTime).Value = from;
                    cmd.Parameters.Add("@to", SqlDbType.DateTime).Value = to;
                });
        }

        /// <summary>
        /// Shared by GetDowntime and GetOrderDowntime. The where fragment, including its ORDER BY,
        /// is appended to the select list, and addParams must bind every parameter it uses.
        /// </summary>
        private List<ProdDowntime> ReadDowntime(string where, Action<SqlCommand> addParams)
        {
            var list = new List<ProdDowntime>();
            const string sql = "SELECT Id, LineId, OrderId, ShiftId, Category, Reason, StartTime, EndTime, "
                             + "Notes, LoggedBy, LoggedDate FROM dbo.ProdDowntime ";
            using (SqlConnection cn = Open())
            using (SqlCommand cmd = new SqlCommand(sql + where, cn))
            {
                addParams(cmd);
                using (SqlDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                        list.Add(new ProdDowntime
                        {
                            Id = r.GetInt32(0),
                            LineId = r.GetInt32(1),
                            OrderId = Int(r, 2),
                            ShiftId = Int(r, 3),
                            Category = r.GetString(4),
                            Reason = Str(r, 5),
                            StartTime = r.GetDateTime(6),
                            EndTime = Date(r, 7),
                            Notes = Str(r, 8),
                            LoggedBy = r.GetString(9),
                            LoggedDate = r.GetDateTime(10)
                        });
            }
            return list;
        }

        /// <summary>Logs a stop – open-ended when the machine is stopped now, closed once it's running again.</summary>
        public int LogDowntime(ProdDowntime stop, string user)
        {
            // The category must be one of ProdDowntimeCategory.All. An end equal to the start is
            // allowed. A null end stores an open stop, which EndDowntime can close later.
            if (stop == null) throw new ArgumentNullException("stop");
            if (!ProdDowntimeCategory.All.Contains(stop.Category))
                throw new ArgumentException("Choose why the line stopped.");
            if (stop.EndTime != null && stop.EndTime.Value < stop.StartTime)
                throw new ArgumentException("The stop can't end before it starts.");

            const string sql = "INSERT INTO dbo.ProdDowntime (LineId, OrderId, ShiftId, Category, Reason, "
                             + "StartTime, EndTime, Notes, LoggedBy) VALUES (@line, @oid, @shift, @cat, @reason, "
                             + "@start, @end, @notes, @user); SELECT CAST(SCOPE_IDENTITY() AS int);";
            using (SqlConnection cn = Open())
            using (SqlCommand cmd = new SqlCommand(sql, cn))
            {
                // LineId is always bound, because every stop belongs to a line; the order and
                // shift are optional.
                cmd.Parameters.Add("@line", SqlDbType.Int).Value = stop.LineId;
                cmd.Parameters.Add("@oid", SqlDbType.Int).Value = DbVal(stop.OrderId);
                cmd.Parameters.Add("@shift", SqlDbType.Int).Value = DbVal(stop.ShiftId);
                cmd.Parameters.Add("@cat", SqlDbType.NVarChar, 20).Value = stop.Category;
                cmd.Parameters.Add("@reason", SqlDbType.NVarChar, 100).Value = DbText(Truncate(stop.Reason, 100));
                cmd.Parameters.Add("@start", SqlDbType.DateTime).Value = stop.StartTime;
                cmd.Parameters.Add("@end", SqlDbType.DateTime).Value = DbVal(stop.EndTime);
                cmd.Parameters.Add("@notes", SqlDbType.NVarChar, -1).Value = DbText(stop.Notes);
                cmd.Parameters.Add("@user", SqlDbType.NVarChar, 50).Value = user ?? "";
                return (int)cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// The update only touches a stop that is still open and whose start isn't after the new
        /// end. Zero rows changed, whether the stop is already closed, the end is too early or the
        /// id is unknown, all give the same error.
        /// </summary>
        public void EndDowntime(int id, DateTime endTime)
        {
            using (SqlConnection cn = Open())
            using (SqlCommand cmd = new SqlCommand("UPDATE dbo.ProdDowntime SET EndTime = @end "
                + "WHERE Id = @id AND EndTime IS NULL AND StartTime <= @end", cn))
            {
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = id;
                cmd.Parameters.Add("@end", SqlDbType.DateTime).Value = endTime;
                if (cmd.ExecuteNonQuery() == 0)
                    throw new InvalidOperationException("That stop has already ended, or the end time is before it started.");
            }
        }

        // ------------------------------------------------------------------ recipes

        public List<ProdRecipeListItem> GetRecipes(bool includeInactive)
        {
            // Stage, line and check counts come from subqueries per recipe. ModifiedDate falls
            // back to CreatedDate for a recipe that has never been edited. Results are sorted by
            // part and then newest version first.
            const string sql =
                "SELECT r.Id, r.PartNumber, r.Name, r.Version, r.OutputQty, r.OutputUnit, pl.Code, r.Active, "
              + "(SELECT COUNT(*) FROM dbo.ProdRecipeStage s WHERE s.RecipeId = r.Id), "
              + "(SELECT COUNT(*) FROM dbo.ProdRecipeLine l WHERE l.RecipeId = r.Id), "
              + "(SELECT COUNT(*) FROM dbo.ProdRecipeQcCheck q WHERE q.RecipeId = r.Id), "
              + "ISNULL(r.ModifiedDate, r.CreatedDate) "
              + "FROM dbo.ProdRecipe r LEFT JOIN dbo.ProdPlantLine pl ON pl.Id = r.DefaultLineId ";
            string fullSql = sql
              + (includeInactive ? "" : "WHERE r.Active = 1 ")
              + "ORDER BY r.PartNumber, r.Version DESC";
            var list = new List<ProdRecipeListItem>();
            using (SqlConnection cn = Open())
            using (SqlCommand cmd = new SqlCommand(fullSql, cn))
            using (SqlDataReader r = cmd.ExecuteReader())
                while (r.Read())
                    list.Add(new ProdRecipeListItem
                    {
                        Id = r.GetInt32(0),
                        PartNumber = r.GetString(1),
                        Name = r.GetString(2),
                        Version = r.GetInt32(3),
                        OutputQty = r.GetDouble(4),
                        OutputUnit = Str(r, 5),
                        LineCode = Str(r, 6),
                        Active = r.GetBoolean(7),
                        Stages = r.GetInt32(8),
                        Lines = r.GetInt32(9),
                        QcChecks = r.GetInt32(10),
                        ModifiedDate = Date(r, 11)
                    });
            return list;
        }

        public ProdRecipe GetRecipe(int id)
        {
            using (SqlConnection cn = Open())
                return ReadRecipe(cn, null, id);
        }

        /// <summary>
        /// Picks the highest active version of the part. ExecuteScalar returns null when there is
        /// none, and the method then returns null without reading a recipe.
        /// </summary>
        public ProdRecipe GetActiveRecipeFor(string partNumber)
        {
            using (SqlConnection cn = Open())
            using (SqlCommand cmd = new SqlCommand("SELECT TOP 1 Id FROM dbo.ProdRecipe "
                + "WHERE PartNumber = @p AND Active = 1 ORDER BY Version DESC", cn))
            {
                cmd.Parameters.Add("@p", SqlDbType.NVarChar, 30).Value = (partNumber ?? "").Trim();
                object v = cmd.ExecuteScalar();
                return v == null ? null : ReadRecipe(cn, null, (int)v);
            }
        }

        /// <summary>
        /// Loads the header, then its stages in StageNo order, then its lines and QC checks, each
        /// sorted by SortOrder and then Id. A missing header returns null before anything else is
        /// read. The transaction may be null; CreateBatch and SaveRecipe pass theirs so these reads
        /// share their locks.
        /// </summary>
        private static ProdRecipe ReadRecipe(SqlConnection cn, SqlTransaction tx, int id)
        {
            const string header = "SELECT Id, PartNumber, Name, Version, OutputQty, OutputUnit, "
                                + "ExpectedYieldPct, ShelfLifeDays, DefaultLineId, Active, Notes, CreatedBy, "
                                + "CreatedDate, ModifiedBy, ModifiedDate FROM dbo.ProdRecipe WHERE Id = @id";
            ProdRecipe rec;
            using (SqlCommand cmd = new SqlCommand(header, cn, tx))
            {
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = id;
                using (SqlDataReader r = cmd.ExecuteReader())
                {
                    if (!r.Read()) return null;
                    rec = new ProdRecipe
                    {
                        Id = r.GetInt32(0),
                        PartNumber = r.GetString(1),
                        Name = r.GetString(2),
                        Version = r.GetInt32(3),
                        OutputQty = r.GetDouble(4),
                        OutputUnit = Str(r, 5),
                        ExpectedYieldPct = r.GetDouble(6),
                        ShelfLifeDays = Int(r, 7),
                        DefaultLineId = Int(r, 8),
                        Active = r.GetBoolean(9),
                        Notes = Str(r, 10),
                        CreatedBy = r.GetString(11),
                        CreatedDate = r.GetDateTime(12),
                        ModifiedBy = Str(r, 13),
                        ModifiedDate = Date(r, 14)
                    };
                }
            }
            const string stageSql = "SELECT Id, StageNo, Name, LineId, StdHours, Instructions "
                                  + "FROM dbo.ProdRecipeStage WHERE RecipeId = @id ORDER BY StageNo";
            using (SqlCommand cmd = new SqlCommand(stageSql, cn, tx))
            {
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = id;
                using (SqlDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                        rec.Stages.Add(new ProdRecipeStage
                        {
                            Id = r.GetInt32(0),
                            RecipeId = id,
                            StageNo = r.GetInt32(1),
                            Name = r.GetString(2),
                            LineId = Int(r, 3),
                            StdHours = r.GetDouble(4),
                            Instructions = Str(r, 5)
                        });
            }
            const string lineSql = "SELECT Id, LineType, StageNo, PartNumber, Description, Qty, Unit, UnitCost, "
                                 + "WastePct, LotTracked, SortOrder FROM dbo.ProdRecipeLine WHERE RecipeId = @id "
                                 + "ORDER BY SortOrder, Id";
            using (SqlCommand cmd = new SqlCommand(lineSql, cn, tx))
            {
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = id;
                using (SqlDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                        rec.Lines.Add(new ProdRecipeLine
                        {
                            Id = r.GetInt32(0),
                            RecipeId = id,
                            LineType = r.GetString(1),
                            StageNo = Int(r, 2),
                            PartNumber = Str(r, 3),
                            Description = Str(r, 4),
                            Qty = r.GetDouble(5),
                            Unit = Str(r, 6),
                            UnitCost = Dbl(r, 7),
                            WastePct = r.GetDouble(8),
                            LotTracked = r.GetBoolean(9),
                            SortOrder = r.GetInt32(10)
                        });
            }
            const string qcSql = "SELECT Id, StageNo, Name, Unit, TargetValue, MinValue, MaxValue, PassFailOnly, "
                               + "SamplesPerBatch, Required, SortOrder FROM dbo.ProdRecipeQcCheck "
                               + "WHERE RecipeId = @id ORDER BY SortOrder, Id";
            using (SqlCommand cmd = new SqlCommand(qcSql, cn, tx))
            {
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = id;
                using (SqlDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                        rec.QcChecks.Add(new ProdRecipeQcCheck
                        {
                            Id = r.GetInt32(0),
                            RecipeId = id,
                            StageNo = Int(r, 1),
                            Name = r.GetString(2),
                            Unit = Str(r, 3),
                            TargetValue = Dbl(r, 4),
                            MinValue = Dbl(r, 5),
                            MaxValue = Dbl(r, 6),
                            PassFailOnly = r.GetBoolean(7),
                            SamplesPerBatch = r.GetInt32(8),
                            Required = r.GetBoolean(9),
                            SortOrder = r.GetInt32(10)
                        });
            }
            return rec;
        }

        /// <summary>Saves a recipe, its stages and its BOM (replacing the old lines). Returns the recipe id.</summary>
        public int SaveRecipe(ProdRecipe recipe, string user)
        {
            // Validation runs before a connection is opened, so a rejected recipe costs no
            // database work. The transaction uses the default isolation level. Stages and lines
            // are deleted and inserted again, so their ids change on every save; QC checks are
            // matched by id so theirs stay the same.
            ValidateRecipe(recipe);
            using (SqlConnection cn = Open())
            using (SqlTransaction tx = cn.BeginTransaction())
            {
                int id = recipe.Id;
                if (id == 0)
                {
                    const string ins = "INSERT INTO dbo.ProdRecipe (PartNumber, Name, Version, OutputQty, "
                                     + "OutputUnit, ExpectedYieldPct, ShelfLifeDays, DefaultLineId, Active, Notes, "
                                     + "CreatedBy) VALUES (@part, @name, @ver, @out, @unit, @yield, @shelf, @line, "
                                     + "@active, @notes, @user); SELECT CAST(SCOPE_IDENTITY() AS int);";
                    using (SqlCommand cmd = new SqlCommand(ins, cn, tx))
                    {
                        AddRecipeParams(cmd, recipe, user);
                        id = (int)cmd.ExecuteScalar();
                    }
                }
                else
                {
                    // Editing a recipe that batches have been QC'd against must not change what those
                    // results answer to: the checks they were recorded under stay as they were.
                    using (SqlCommand chk = new SqlCommand(
                        "SELECT COUNT(*) FROM dbo.ProdQcResult qr JOIN dbo.ProdRecipeQcCheck c ON c.Id = qr.CheckId "
                        + "WHERE c.RecipeId = @id", cn, tx))
                    {
                        // Only results whose CheckId points at one of this recipe's checks are
                        // counted.
                        chk.Parameters.Add("@id", SqlDbType.Int).Value = id;
                        int results = (int)chk.ExecuteScalar();
                        // ReadRecipe has to run before the UPDATE below, because it must see the
                        // checks as they are stored, not as edited. When results exist and a check
                        // was removed or had its limits or pass/fail mode changed, the save is
                        // refused.
                        if (results > 0 && QcChecksChanged(ReadRecipe(cn, tx, id), recipe))
                            throw new InvalidOperationException("Batches already have QC results against this "
                                + "recipe's checks. Save the changes as a new version of the recipe.");
                    }
                    // One batch updates the header and clears the stages and lines, which are
                    // written again below. Version is taken from the recipe, so it can be changed
                    // on an existing row.
                    const string upd = "UPDATE dbo.ProdRecipe SET PartNumber = @part, Name = @name, Version = @ver, "
                                     + "OutputQty = @out, OutputUnit = @unit, ExpectedYieldPct = @yield, "
                                     + "ShelfLifeDays = @shelf, DefaultLineId = @line, Active = @active, "
                                     + "Notes = @notes, ModifiedBy = @user, ModifiedDate = GETDATE() WHERE Id = @id;"
                                     + "DELETE FROM dbo.ProdRecipeStage WHERE RecipeId = @id; "
                                     + "DELETE FROM dbo.ProdRecipeLine WHERE RecipeId = @id;";
                    using (SqlCommand cmd = new SqlCommand(upd, cn, tx))
                    {
                        AddRecipeParams(cmd, recipe, user);
                        cmd.Parameters.Add("@id", SqlDbType.Int).Value = id;
                        cmd.ExecuteNonQuery();
                    }
                }

                // Stage rows are written from the edited recipe. ValidateRecipe has already
                // ensured each stage has a name and a unique number.
                foreach (ProdRecipeStage st in recipe.Stages)
                    using (SqlCommand cmd = new SqlCommand(
                        "INSERT INTO dbo.ProdRecipeStage (RecipeId, StageNo, Name, LineId, StdHours, Instructions) "
                        + "VALUES (@rid, @no, @name, @line, @hours, @instr)", cn, tx))
                    {
                        cmd.Parameters.Add("@rid", SqlDbType.Int).Value = id;
                        cmd.Parameters.Add("@no", SqlDbType.Int).Value = st.StageNo;
                        cmd.Parameters.Add("@name", SqlDbType.NVarChar, 100).Value = st.Name.Trim();
                        cmd.Parameters.Add("@line", SqlDbType.Int).Value = DbVal(st.LineId);
                        cmd.Parameters.Add("@hours", SqlDbType.Float).Value = st.StdHours;
                        cmd.Parameters.Add("@instr", SqlDbType.NVarChar, -1).Value = DbText(st.Instructions);
                        cmd.ExecuteNonQuery();
                    }

                // Sort numbers are renumbered from 0 in list order; the lines' own SortOrder
                // values aren't stored.
                int sort = 0;
                foreach (ProdRecipeLine l in recipe.Lines)
                    using (SqlCommand cmd = new SqlCommand(
                        "INSERT INTO dbo.ProdRecipeLine (RecipeId, LineType, StageNo, PartNumber, Description, "
                        + "Qty, Unit, UnitCost, WastePct, LotTracked, SortOrder) VALUES "
                        + "(@rid, @type, @stage, @part, @desc, @qty, @unit, @cost, @waste, @lot, @sort)", cn, tx))
                    {
                        cmd.Parameters.Add("@rid", SqlDbType.Int).Value = id;
                        cmd.Parameters.Add("@type", SqlDbType.NVarChar, 20).Value = l.LineType;
                        cmd.Parameters.Add("@stage", SqlDbType.Int).Value = DbVal(l.StageNo);
                        cmd.Parameters.Add("@part", SqlDbType.NVarChar, 30).Value = DbText(l.PartNumber);
                        cmd.Parameters.Add("@desc", SqlDbType.NVarChar, 100).Value = DbText(l.Description);
                        cmd.Parameters.Add("@qty", SqlDbType.Float).Value = l.Qty;
                        cmd.Parameters.Add("@unit", SqlDbType.NVarChar, 15).Value = DbText(l.Unit);
                        cmd.Parameters.Add("@cost", SqlDbType.Float).Value = DbVal(l.UnitCost);
                        cmd.Parameters.Add("@waste", SqlDbType.Float).Value = l.WastePct;
                        cmd.Parameters.Add("@lot", SqlDbType.Bit).Value = l.LotTracked;
                        cmd.Parameters.Add("@sort", SqlDbType.Int).Value = sort++;
                        cmd.ExecuteNonQuery();
                    }

                // Checks are merged last, after the stages and lines are in place, and the single
                // Commit then makes header, stages, lines and checks permanent together.
                SaveQcChecks(cn, tx, id, recipe.QcChecks);

                tx.Commit();
                return id;
            }
        }

        /// <summary>Replaces a recipe's QC checks; an existing check keeps its id, so saved results survive.</summary>
        private static void SaveQcChecks(SqlConnection cn, SqlTransaction tx, int recipeId, List<ProdRecipeQcCheck> checks)
        {
            // Any stored check of this recipe whose id isn't in the edited list is deleted. A kept
            // id is updated only if it also belongs to this recipe, and an id of 0 is inserted as
            // new. For example, stored checks 5, 6 and 7 edited to 5, 7 and a new one delete 6,
            // update 5 and 7, and insert one row. The NOT IN list is built from int ids. With no
            // kept ids, every check of the recipe is deleted.
            var keep = checks.Where(c => c.Id > 0).Select(c => c.Id).ToList();
            using (SqlCommand cmd = new SqlCommand("DELETE FROM dbo.ProdRecipeQcCheck WHERE RecipeId = @rid"
                + (keep.Count == 0 ? "" : " AND Id NOT IN (" + string.Join(",", keep) + ")"), cn, tx))
            {
                cmd.Parameters.Add("@rid", SqlDbType.Int).Value = recipeId;
                cmd.ExecuteNonQuery();
            }
            int sort = 0;
            foreach (ProdRecipeQcCheck c in checks)
            {
                // RecipeId in the WHERE clause means an id belonging to another recipe updates
                // nothing.
                const string sql = "UPDATE dbo.ProdRecipeQcCheck SET StageNo = @stage, Name = @name, Unit = @unit, "
                                 + "TargetValue = @target, MinValue = @min, MaxValue = @max, "
                                 + "PassFailOnly = @pf, SamplesPerBatch = @samples, Required = @req, "
                                 + "SortOrder = @sort WHERE Id = @id AND RecipeId = @rid";
                const string ins = "INSERT INTO dbo.ProdRecipeQcCheck (RecipeId, StageNo, Name, Unit, TargetValue, "
                                 + "MinValue, MaxValue, PassFailOnly, SamplesPerBatch, Required, SortOrder) VALUES "
                                 + "(@rid, @stage, @name, @unit, @target, @min, @max, @pf, @samples, @req, @sort)";
                using (SqlCommand cmd = new SqlCommand(c.Id > 0 ? sql : ins, cn, tx))
                {
                    cmd.Parameters.Add("@id", SqlDbType.Int).Value = c.Id;
                    cmd.Parameters.Add("@rid", SqlDbType.Int).Value = recipeId;
                    cmd.Parameters.Add("@stage", SqlDbType.Int).Value = DbVal(c.StageNo);
                    cmd.Parameters.Add("@name", SqlDbType.NVarChar, 60).Value = c.Name.Trim();
                    cmd.Parameters.Add("@unit", SqlDbType.NVarChar, 15).Value = DbText(c.Unit);
                    cmd.Parameters.Add("@target", SqlDbType.Float).Value = DbVal(c.TargetValue);
                    cmd.Parameters.Add("@min", SqlDbType.Float).Value = DbVal(c.MinValue);
                    cmd.Parameters.Add("@max", SqlDbType.Float).Value = DbVal(c.MaxValue);
                    cmd.Parameters.Add("@pf", SqlDbType.Bit).Value = c.PassFailOnly;
                    cmd.Parameters.Add("@samples", SqlDbType.Int).Value = c.SamplesPerBatch;
                    cmd.Parameters.Add("@req", SqlDbType.Bit).Value = c.Required;
                    // Sort numbers are renumbered from 0 in list order, just as for the BOM lines.
                    cmd.Parameters.Add("@sort", SqlDbType.Int).Value = sort++;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>Has an existing check been edited in a way that would change how its results judge a batch?</summary>
        private static bool QcChecksChanged(ProdRecipe saved, ProdRecipe edited)
        {
            // Only changes that alter how a result judges a batch count: a check removed, or its
            // minimum, maximum or pass/fail mode changed. Renaming, the target, sample count,
            // Required flag or stage don't count, and new checks are ignored. For example, a
            // maximum moved from 7.5 to 8.0 counts. When there is no stored recipe, nothing counts
            // as changed.
            if (saved == null) return false;
            foreach (ProdRecipeQcCheck old in saved.QcChecks)
            {
                ProdRecipeQcCheck c = edited.QcChecks.FirstOrDefault(x => x.Id == old.Id);
                if (c == null || !Nullable.Equals(c.MinValue, old.MinValue) || !Nullable.Equals(c.MaxValue, old.MaxValue)
                              || c.PassFailOnly != old.PassFailOnly) return true;
            }
            return false;
        }

        /// <summary>
        /// Shared by insert and update, which both use every parameter bound here. PartNumber and
        /// Name are trimmed without a null check; ValidateRecipe has already refused blanks.
        /// </summary>
        private static void AddRecipeParams(SqlCommand cmd, ProdRecipe recipe, string user)
        {
            cmd.Parameters.Add("@part", SqlDbType.NVarChar, 30).Value = recipe.PartNumber.Trim();
            cmd.Parameters.Add("@name", SqlDbType.NVarChar, 100).Value = recipe.Name.Trim();
            cmd.Parameters.Add("@ver", SqlDbType.Int).Value = recipe.Version;
            cmd.Parameters.Add("@out", SqlDbType.Float).Value = recipe.OutputQty;
            cmd.Parameters.Add("@unit", SqlDbType.NVarChar, 15).Value = DbText(recipe.OutputUnit);
            cmd.Parameters.Add("@yield", SqlDbType.Float).Value = recipe.ExpectedYieldPct;
            cmd.Parameters.Add("@shelf", SqlDbType.Int).Value = DbVal(recipe.ShelfLifeDays);
            cmd.Parameters.Add("@line", SqlDbType.Int).Value = DbVal(recipe.DefaultLineId);
            cmd.Parameters.Add("@active", SqlDbType.Bit).Value = recipe.Active;
            cmd.Parameters.Add("@notes", SqlDbType.NVarChar, -1).Value = DbText(recipe.Notes);
            cmd.Parameters.Add("@user", SqlDbType.NVarChar, 50).Value = user ?? "";
        }

        /// <summary>The checks the rest of the app can put right – thrown as a message the dialog can show.</summary>
        public static void ValidateRecipe(ProdRecipe recipe)
        {
            if (recipe == null) throw new ArgumentNullException("recipe");
            if (string.IsNullOrWhiteSpace(recipe.PartNumber)) throw new ArgumentException("Choose the item this recipe makes.");
            if (string.IsNullOrWhiteSpace(recipe.Name)) throw new ArgumentException("Give the recipe a name.");
            if (recipe.OutputQty <= 0) throw new ArgumentException("The batch size must be more than 0.");
            if (recipe.Version < 1) throw new ArgumentException("The version must be 1 or more.");
            // Yield must be above 0 and at most 100, so 100 is allowed and 0 is not.
            if (recipe.ExpectedYieldPct <= 0 || recipe.ExpectedYieldPct > 100)
                throw new ArgumentException("Expected yield must be more than 0 and at most 100%.");
            if (recipe.ShelfLifeDays != null && recipe.ShelfLifeDays.Value < 0)
                throw new ArgumentException("Shelf life can't be negative.");

            // Stage numbers are collected first, so that lines and QC checks can then be checked
            // against them. A stage number seen twice is refused.
            var stages = new HashSet<int>();
            foreach (ProdRecipeStage st in recipe.Stages)
            {
                if (string.IsNullOrWhiteSpace(st.Name)) throw new ArgumentException("Every stage needs a name.");
                if (!stages.Add(st.StageNo)) throw new ArgumentException("Stage " + st.StageNo + " is listed twice.");
                if (st.StdHours < 0) throw new ArgumentException("Stage hours can't be negative.");
            }
            foreach (ProdRecipeLine l in recipe.Lines)
            {
                if (!ProdLineType.All.Contains(l.LineType))
                    throw new ArgumentException("Unknown line type '" + l.LineType + "'.");
                if (l.Qty < 0) throw new ArgumentException("Line quantities can't be negative.");
                // Waste may be 0 but must stay below 100.
                if (l.WastePct < 0 || l.WastePct >= 100) throw new ArgumentException("Waste must be from 0 to less than 100%.");
                if (l.StageNo != null && !stages.Contains(l.StageNo.Value))
                    throw new ArgumentException("A line points at stage " + l.StageNo + ", which the recipe doesn't have.");
                if (ProdLineType.IsStockItem(l.LineType) && string.IsNullOrWhiteSpace(l.PartNumber))
                    throw new ArgumentException("Material, packaging and by-product lines need an item.");
                if (!ProdLineType.IsStockItem(l.LineType) && string.IsNullOrWhiteSpace(l.Description))
                    throw new ArgumentException("Labour and overhead lines need a description.");
                // The item a recipe makes can't appear on any of its lines, whatever the line
                // type. The comparison is trimmed and ignores case.
                if (string.Equals((l.PartNumber ?? "").Trim(), recipe.PartNumber.Trim(), StringComparison.OrdinalIgnoreCase))
                    throw new ArgumentException("A recipe can't use the item it makes.");
            }
            foreach (ProdRecipeQcCheck q in recipe.QcChecks)
            {
                if (string.IsNullOrWhiteSpace(q.Name)) throw new ArgumentException("Every QC check needs a name.");
                if (q.SamplesPerBatch < 1) throw new ArgumentException("QC checks need at least 1 sample per batch.");
                // A minimum equal to the maximum is allowed; only a minimum above the maximum is
                // refused.
                if (q.MinValue != null && q.MaxValue != null && q.MinValue.Value > q.MaxValue.Value)
                    throw new ArgumentException("QC check '" + q.Name + "' has its minimum above its maximum.");
                if (q.StageNo != null && !stages.Contains(q.StageNo.Value))
                    throw new ArgumentException("QC check '" + q.Name + "' points at stage " + q.StageNo
                        + ", which the recipe doesn't have.");
            }
        }

        /// <summary>Inventory items, for the BOM grid: part number, description and cost.</summary>
        public List<StockItem> GetItems()
        {
            const string sql = "SELECT PartNumber, Description, COALESCE(NULLIF(LastReceivedCost, 0), StandardCost, 0) "
                             + "FROM dbo.Inventory WHERE ISNULL(Active, 1) = 1 ORDER BY PartNumber";
            var list = new List<StockItem>();
            using (SqlConnection cn = Open())
            using (SqlCommand cmd = new SqlCommand(sql, cn))
            using (SqlDataReader r = cmd.ExecuteReader())
                while (r.Read())
                    list.Add(new StockItem
                    {
                        PartNumber = r.GetString(0),
                        Description = Str(r, 1),
                        Cost = r.IsDBNull(2) ? 0 : Convert.ToDouble(r.GetValue(2))
                    });
            return list;
        }

        /// <summary>Warehouses named in the stock records, for the warehouse boxes.</summary>
        public List<string> GetWarehouses()
        {
            // Names are trimmed, made distinct and sorted; NULL and blank names are left out.
            const string sql = "SELECT DISTINCT LTRIM(RTRIM(WareHouse)) FROM dbo.InventoryWarehouse "
                             + "WHERE ISNULL(LTRIM(WareHouse), '') <> '' ORDER BY 1";
            var list = new List<string>();
            using (SqlConnection cn = Open())
            using (SqlCommand cmd = new SqlCommand(sql, cn))
            using (SqlDataReader r = cmd.ExecuteReader())
                while (r.Read())
                    list.Add(r.GetString(0));
            return list;
        }

        /// <summary>The next version number for a part that already has recipes.</summary>
        public int NextRecipeVersion(string partNumber)
        {
            // The highest version for the part plus 1, or 1 when the part has no recipes yet. It
            // reads outside any transaction.
            using (SqlConnection cn = Open())
            using (SqlCommand cmd = new SqlCommand("SELECT ISNULL(MAX(Version), 0) + 1 FROM dbo.ProdRecipe "
                + "WHERE PartNumber = @p", cn))
            {
                cmd.Parameters.Add("@p", SqlDbType.NVarChar, 30).Value = (partNumber ?? "").Trim();
                return (int)cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Changes only the flag and the modified stamp; an unknown id changes nothing and raises
        /// no error.
        /// </summary>
        public void SetRecipeActive(int recipeId, bool active, string user)
        {
            using (SqlConnection cn = Open())
            using (SqlCommand cmd = new SqlCommand("UPDATE dbo.ProdRecipe SET Active = @a, "
                + "ModifiedBy = @u, ModifiedDate = GETDATE() WHERE Id = @id", cn))
            {
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = recipeId;
                cmd.Parameters.Add("@a", SqlDbType.Bit).Value = active;
                cmd.Parameters.Add("@u", SqlDbType.NVarChar, 50).Value = user ?? "";
                cmd.ExecuteNonQuery();
            }
        }

        // ------------------------------------------------------------------ batch status

        /// <summary>
        /// Changes a batch's status if (and only if) that change is allowed from where it is now.
        /// The order row is locked while this is checked, so it's the status as it now is that counts,
        /// not the one the caller was displaying.
        /// </summary>
        public void ChangeStatus(int orderId, string toStatus, string user)
        {
            // Closing goes through CloseBatch, which also books the variance, so the UPDATE below
            // never sees Closed.
            if (toStatus == "Closed") { CloseBatch(orderId, user); return; }

            using (SqlConnection cn = Open())
            using (SqlTransaction tx = cn.BeginTransaction())
            {
                // The status comes from the row locked here, so a second caller changing the same
                // batch waits and then sees the new status.
                var o = LockOrder(cn, tx, orderId);
                // ProductionRules returns a message when the move isn't allowed and null when it
                // is.
                string problem = ProductionRules.StatusChangeProblem(o.Status, toStatus);
                if (problem != null) throw new InvalidOperationException(problem);

                // Any ledger row at all blocks cancelling, even if the postings net to zero. An
                // issue followed by a full return is still two rows.
                if (toStatus == "Cancelled" && CountTransactions(cn, tx, orderId) > 0)
                    throw new InvalidOperationException("Materials or output have already been posted to this "
                        + "batch. Return them before cancelling it.");
                // A batch can be completed only once some good or rejected output has been booked.
                if (toStatus == "Completed")
                {
                    using (SqlCommand cmd = new SqlCommand("SELECT GoodQty + RejectQty FROM dbo.ProdOrder WHERE Id = @id", cn, tx))
                    {
                        cmd.Parameters.Add("@id", SqlDbType.Int).Value = orderId;
                        if ((double)cmd.ExecuteScalar() <= 0)
                            throw new InvalidOperationException("Book the batch's output before completing it.");
                    }
                }

                // StartedDate is set only the first time the batch runs. CompletedDate is stamped
                // on every move to Completed. ClosedBy and ClosedDate are stamped for Cancelled;
                // Closed never reaches this statement.
                const string sql = "UPDATE dbo.ProdOrder SET Status = @to, "
                                 + "StartedDate = CASE WHEN @to = N'Running' AND StartedDate IS NULL THEN GETDATE() ELSE StartedDate END, "
                                 + "CompletedDate = CASE WHEN @to = N'Completed' THEN GETDATE() ELSE CompletedDate END, "
                                 + "ClosedBy = CASE WHEN @to IN (N'Closed', N'Cancelled') THEN @u ELSE ClosedBy END, "
                                 + "ClosedDate = CASE WHEN @to IN (N'Closed', N'Cancelled') THEN GETDATE() ELSE ClosedDate END "
                                 + "WHERE Id = @id";
                using (SqlCommand cmd = new SqlCommand(sql, cn, tx))
                {
                    cmd.Parameters.Add("@id", SqlDbType.Int).Value = orderId;
                    cmd.Parameters.Add("@to", SqlDbType.NVarChar, 20).Value = toStatus;
                    cmd.Parameters.Add("@u", SqlDbType.NVarChar, 50).Value = user ?? "";
                    cmd.ExecuteNonQuery();
                }
                tx.Commit();
            }
        }

        /// <summary>Starts stage work on a batch; the first start moves it to running.</summary>
        public void StartStage(int orderId, int stageNo, string user)
        {
            // The order row is locked first, so the status check and both updates see one
            // consistent batch.
            using (SqlConnection cn = Open())
            using (SqlTransaction tx = cn.BeginTransaction())
            {
                string status = LockOrder(cn, tx, orderId).Status;
                if (!ProductionRules.CanWorkStages(status))
                    throw new InvalidOperationException("Stages can only be started on a released or running "
                        + "batch; this one is " + ProductionRules.Describe(status) + ".");
                // Only a Pending stage can start. Zero rows changed, because the stage was already
                // started, is done, or doesn't exist, gives the same error.
                using (SqlCommand cmd = new SqlCommand("UPDATE dbo.ProdOrderStage SET Status = N'Started', "
                    + "StartedDate = GETDATE(), StartedBy = @u WHERE OrderId = @id AND StageNo = @no "
                    + "AND Status = N'Pending'", cn, tx))
                {
                    cmd.Parameters.Add("@id", SqlDbType.Int).Value = orderId;
                    cmd.Parameters.Add("@no", SqlDbType.Int).Value = stageNo;
                    cmd.Parameters.Add("@u", SqlDbType.NVarChar, 50).Value = user ?? "";
                    if (cmd.ExecuteNonQuery() == 0)
                        throw new InvalidOperationException("Stage " + stageNo + " has already been started.");
                }
                // The batch becomes Running, and its current stage becomes the stage just started,
                // even when earlier stages aren't done; stages may be started in any order.
                using (SqlCommand cmd = new SqlCommand(
                    "UPDATE dbo.ProdOrder SET Status = N'Running', StartedDate = ISNULL(StartedDate, GETDATE()), "
                    + "CurrentStageNo = @no WHERE Id = @id", cn, tx))
                {
                    cmd.Parameters.Add("@id", SqlDbType.Int).Value = orderId;
                    cmd.Parameters.Add("@no", SqlDbType.Int).Value = stageNo;
                    cmd.ExecuteNonQuery();
                }
                tx.Commit();
            }
        }

        public void FinishStage(int orderId, int stageNo, double? actualHours, string user)
        {
            // Null hours means "work it out from the clock"; a negative value is refused.
            if (actualHours != null && actualHours.Value < 0) throw new ArgumentException("Hours can't be negative.");
            using (SqlConnection cn = Open())
            using (SqlTransaction tx = cn.BeginTransaction())
            {
                string status = LockOrder(cn, tx, orderId).Status;
                if (!ProductionRules.CanWorkStages(status))
                    throw new InvalidOperationException("Stages can only be finished on a running batch; this one is "
                        + ProductionRules.Describe(status) + ".");
                // Without given hours, the elapsed seconds since StartedDate are divided by
                // 3600.0, which forces decimal division. For example, a stage started at 09:00 and
                // finished at 11:30 gives 9000 seconds, or 2.5 hours. Only a Started stage can be
                // finished.
                using (SqlCommand cmd = new SqlCommand(
                    "UPDATE dbo.ProdOrderStage SET Status = N'Done', CompletedDate = GETDATE(), CompletedBy = @u, "
                    + "ActualHours = ISNULL(@hours, DATEDIFF(SECOND, StartedDate, GETDATE()) / 3600.0) "
                    + "WHERE OrderId = @id AND StageNo = @no AND Status = N'Started'", cn, tx))
                {
                    cmd.Parameters.Add("@id", SqlDbType.Int).Value = orderId;
                    cmd.Parameters.Add("@no", SqlDbType.Int).Value = stageNo;
                    cmd.Parameters.Add("@hours", SqlDbType.Float).Value = DbVal(actualHours);
                    cmd.Parameters.Add("@u", SqlDbType.NVarChar, 50).Value = user ?? "";
                    if (cmd.ExecuteNonQuery() == 0)
                        throw new InvalidOperationException("Stage " + stageNo + " isn't started.");
                }
                // Point the batch at the next stage still to be worked (if any remain).
                using (SqlCommand cmd = new SqlCommand("UPDATE dbo.ProdOrder SET CurrentStageNo = ISNULL("
                    + "(SELECT MIN(StageNo) FROM dbo.ProdOrderStage WHERE OrderId = @id AND Status <> N'Done'), "
                    + "CurrentStageNo) WHERE Id = @id", cn, tx))
                {
                    // When every stage is Done, the subquery's MIN is NULL and ISNULL keeps the
                    // stage number the batch already had. For example, with stages 10, 20 and 30
                    // and the first two done, the batch points at 30. Finishing the last stage
                    // doesn't complete the batch.
                    cmd.Parameters.Add("@id", SqlDbType.Int).Value = orderId;
                    cmd.ExecuteNonQuery();
                }
                tx.Commit();
            }
        }

        /// <summary>Records the QC decision on a batch (released/rejected).</summary>
        public void SetQcStatus(int orderId, string qcStatus, string user)
        {
            // The QC status must be one of ProdQcStatus.All. It is checked before the scope opens.
            if (!ProdQcStatus.All.Contains(qcStatus))
                throw new ArgumentException("Unknown QC status '" + qcStatus + "'.");
            InScope(cn =>
            {
                // Inside InScope, commands run on the enlisted connection without an explicit
                // SqlTransaction, so ReadRecipe and ReadQcResults are given null.
                SqlTransaction tx = null;
                LockedOrder o = LockOrderRow(cn, orderId, true);
                if (!ProductionRules.CanDecideQc(o.Status))
                    throw new InvalidOperationException("QC decisions can be made once the batch has started; "
                        + "this one is " + ProductionRules.Describe(o.Status) + ".");
                // Only a release is checked against the recipe's checks, and only when the batch
                // has a recipe. A recipe that no longer exists gives an empty list of checks.
                if (qcStatus == "Released" && o.RecipeId != null)
                {
                    // Releasing a batch is declaring it meets its spec, so its required checks must be
                    // answered first. Rejecting or holding doesn't need them resolved.
                    ProdRecipe recipe = ReadRecipe(cn, tx, o.RecipeId.Value);
                    List<ProdQcResult> results = ReadQcResults(cn, tx, orderId);
                    List<string> shortfalls = ProductionRules.QcShortfalls(
                        recipe?.QcChecks ?? new List<ProdRecipeQcCheck>(), results);
                    if (shortfalls.Count > 0)
                        throw new InvalidOperationException("The batch can't be released yet:\n"
                            + string.Join("\n", shortfalls));
                }
                // QcReleasedBy and QcReleasedDate are filled only for Released; every other status
                // clears them.
                using (SqlCommand cmd = new SqlCommand(
                    "UPDATE dbo.ProdOrder SET QcStatus = @qc, QcReleasedBy = CASE WHEN @qc = N'Released' THEN @u ELSE NULL END, "
                    + "QcReleasedDate = CASE WHEN @qc = N'Released' THEN GETDATE() ELSE NULL END WHERE Id = @id", cn, tx))
                {
                    cmd.Parameters.Add("@id", SqlDbType.Int).Value = orderId;
                    cmd.Parameters.Add("@qc", SqlDbType.NVarChar, 20).Value = qcStatus;
                    cmd.Parameters.Add("@u", SqlDbType.NVarChar, 50).Value = user ?? "";
                    cmd.ExecuteNonQuery();
                }
                // Release pushes the held receipts into stock. Rejection turns them into rejects.
                // Any other status leaves them held.
                if (qcStatus == "Released") PostHeldReceipts(cn, o, user);
                else if (qcStatus == "Rejected") RejectHeldReceipts(cn, orderId);
                return 0;
            });
        }

        /// <summary>All stops logged against one batch, latest first.</summary>
        public List<ProdDowntime> GetOrderDowntime(int orderId)
        {
            // Stops logged against the batch, newest first by start time.
            return ReadDowntime("WHERE OrderId = @id ORDER BY StartTime DESC",
                cmd => cmd.Parameters.Add("@id", SqlDbType.Int).Value = orderId);
        }

        /// <summary>Reads a batch's status and recipe, holding its row for the rest of the transaction.</summary>
        private static (string Status, int? RecipeId) LockOrder(SqlConnection cn, SqlTransaction tx, int orderId)
        {
            // UPDLOCK with ROWLOCK holds an update lock on just this row until the caller's
            // transaction ends. Two callers changing the same batch therefore run one after the
            // other. A missing row throws rather than returning defaults.
            using (SqlCommand cmd = new SqlCommand("SELECT Status, RecipeId FROM dbo.ProdOrder WITH (UPDLOCK, ROWLOCK) "
                + "WHERE Id = @id", cn, tx))
            {
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = orderId;
                using (SqlDataReader r = cmd.ExecuteReader())
                {
                    if (!r.Read()) throw new InvalidOperationException("That batch no longer exists.");
                    return (r.GetString(0), Int(r, 1));
                }
            }
        }

        /// <summary>
        /// Counts ledger rows of every type, including receipts, rejects and variances.
        /// </summary>
        private static int CountTransactions(SqlConnection cn, SqlTransaction tx, int orderId)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT COUNT(*) FROM dbo.ProdTransaction WHERE OrderId = @id", cn, tx))
            {
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = orderId;
                return (int)cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Reads only the columns needed for the release check. Value, StageNo, Notes and TestedBy
        /// stay at their defaults.
        /// </summary>
        private static List<ProdQcResult> ReadQcResults(SqlConnection cn, SqlTransaction tx, int orderId)
        {
            var list = new List<ProdQcResult>();
            const string sql = "SELECT Id, CheckId, Name, SampleNo, Passed, TestedDate FROM dbo.ProdQcResult "
                             + "WHERE OrderId = @id";
            using (SqlCommand cmd = new SqlCommand(sql, cn, tx))
            {
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = orderId;
                using (SqlDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                        list.Add(new ProdQcResult
                        {
                            Id = r.GetInt32(0),
                            OrderId = orderId,
                            CheckId = Int(r, 1),
                            Name = r.GetString(2),
                            SampleNo = r.GetInt32(3),
                            Passed = r.GetBoolean(4),
                            TestedDate = r.GetDateTime(5)
                        });
            }
            return list;
        }

        // ------------------------------------------------------------------ postings against a batch

        /// <summary>
        /// Books material, returns, by-products, labour or overhead against a batch. A posting without a
        /// planned line gets an unplanned line of its own.
        /// </summary>
        public ProdPostResult Post(ProdPosting p, string user)
        {
            // Books an issue, return, by-product, labour or overhead against a batch. Quantity
            // checks run before the scope opens. Zero, NaN and infinity are refused for every
            // type. Stock moves must be positive, while labour and overhead may be negative to
            // take booked time off again.
            if (p == null) throw new ArgumentNullException("p");
            string type = p.TransType;
            bool stockMove = type == "Issue" || type == "Return" || type == "ByProduct";
            if (!stockMove && type != "Labour" && type != "Overhead")
                throw new ArgumentException("'" + type + "' can't be booked here.");
            if (p.Qty == 0 || double.IsNaN(p.Qty) || double.IsInfinity(p.Qty))
                throw new ArgumentException("Enter a quantity.");
            if (stockMove && p.Qty < 0) throw new ArgumentException("Enter a quantity above 0.");
            // A null rate means "use the line's or the default rate"; a negative rate is refused.
            if (p.UnitCost != null && p.UnitCost.Value < 0) throw new ArgumentException("The rate can't be negative.");

            return InScope(cn =>
            {
                // The order is locked first, and its status decides whether anything can be
                // booked.
                LockedOrder o = LockOrderRow(cn, p.OrderId, true);
                RequirePostable(o);
                ProdSettings s = ReadSettings(cn, null);
                // ReadLine also filters on OrderId, so a line id from another batch comes back as
                // null and is refused.
                LineInfo line = p.OrderLineId != null ? ReadLine(cn, p.OrderId, p.OrderLineId.Value) : null;
                if (p.OrderLineId != null && line == null)
                    throw new InvalidOperationException("That line is no longer on the batch.");

                // A planned line's type wins; the posting's own line type is used only for a new
                // unplanned line.
                string lineType = line?.LineType ?? p.LineType;
                if (!LineTypeFits(type, lineType))
                    throw new ArgumentException(DescribeType(type) + " can't be booked against a "
                        + (lineType ?? "line").ToLowerInvariant() + " line.");

                // A planned line's part wins over the part on the posting. Labour and overhead
                // usually have no part and so skip the item checks, leaving every flag false.
                string part = (line?.PartNumber ?? p.PartNumber ?? "").Trim();
                if (ProdLineType.IsStockItem(lineType) && part.Length == 0)
                    throw new ArgumentException("Choose the item.");
                ItemFlags flags = part.Length > 0 ? ReadItemFlags(cn, part) : new ItemFlags();
                if (part.Length > 0 && !flags.Exists)
                    throw new ArgumentException(part + " is not a stock item.");
                if (flags.Serialised)
                    throw new InvalidOperationException(part + " has serial numbers; serial-numbered items can't be booked in production yet.");
                if (flags.HasAliases)
                    throw new InvalidOperationException(part + " has sizes or colours (aliases); those can't be booked in production yet.");
                // Lot numbers are enforced only through the planned line's LotTracked flag.
                // Unplanned lines are always inserted with LotTracked false.
                if (line != null && line.LotTracked && (type == "Issue" || type == "Return")
                    && string.IsNullOrWhiteSpace(p.LotNumber))
                    throw new ArgumentException("This material is lot tracked: enter the supplier's lot number.");

                // A posting without a planned line gets an unplanned line: planned quantity 0, no
                // stage, sort number 9999 so it sorts after the planned lines, and "Unplanned: "
                // in front of its description. Its cost is the posted rate or the default rate for
                // labour, the item's current cost for stock items (the posted rate is ignored),
                // and the posted rate or 0 otherwise.
                if (line == null)
                {
                    if (string.IsNullOrWhiteSpace(lineType)) throw new ArgumentException("Choose the line type.");
                    double lineCost = lineType == "Labour" ? (p.UnitCost ?? s.DefaultLabourRate)
                                    : ProdLineType.IsStockItem(lineType) ? ItemCost(cn, null, part)
                                    : (p.UnitCost ?? 0);
                    string description = !string.IsNullOrWhiteSpace(p.Description) ? p.Description
                                       : part.Length > 0 ? ItemDescription(cn, null, part) : null;
                    if (string.IsNullOrWhiteSpace(description) && part.Length == 0)
                        throw new ArgumentException("Enter a description.");
                    InsertOrderLine(cn, null, o.Id, lineType, null, part.Length > 0 ? part : null,
                        Truncate("Unplanned: " + description, 100), null, 0, lineCost, false, 9999);
                    // The newest line of the order is taken as the one just inserted. No other
                    // posting can add a line to this batch in between, because the order row stays
                    // locked.
                    line = ReadLastLine(cn, o.Id);
                }

                // Returns are stored as negative quantities, so sums over the line net issues
                // against returns.
                double qty = type == "Return" ? -p.Qty : p.Qty;
                double unitCost;
                // An issue is always costed at the item's current cost; a rate given on the
                // posting isn't used for issues.
                if (type == "Issue")
                    unitCost = ItemCost(cn, null, part);
                else if (type == "Return")
                {
                    // A return goes back at the average cost it was issued at.
                    Tuple<double, double> booked = NetBooked(cn, line.Id);
                    // NetBooked covers every earlier posting on the line, so earlier returns
                    // already reduce what can be returned. For example, 30 units issued for a
                    // total of 66 allow at most 30 back, at 66 / 30 = 2.2 each. The 0.000001
                    // allowance absorbs floating-point rounding.
                    if (p.Qty > booked.Item1 + 0.000001)
                        throw new InvalidOperationException("Only " + booked.Item1.ToString("#,##0.###") + " of " + part
                            + " has been issued to this batch, so no more than that can be returned.");
                    unitCost = booked.Item1 > 0 ? booked.Item2 / booked.Item1 : 0;
                }
                else if (type == "Labour")
                    unitCost = p.UnitCost ?? (line.UnitCost > 0 ? line.UnitCost : s.DefaultLabourRate);
                else
                    unitCost = p.UnitCost ?? line.UnitCost;

                // Taking labour or overhead off is limited to what is booked on the line. With 8
                // hours booked, taking off 10 is refused.
                if (qty < 0 && (type == "Labour" || type == "Overhead"))
                {
                    double booked = NetBooked(cn, line.Id).Item1;
                    if (-qty > booked + 0.000001)
                        throw new InvalidOperationException("Only " + booked.ToString("#,##0.###")
                            + " has been booked on this line, so no more than that can be taken off.");
                }

                // The value is rounded to 4 places. For example, 3 units at 2.33333 give 6.99999.
                double value = Math.Round(qty * unitCost, 4);
                string warehouse = null;
                bool stockPosted = false;
                // Only stock movements with a part touch a warehouse. By-products go to the output
                // warehouse; issues and returns use the material warehouse. Non-stock items skip
                // MoveStock but are still marked as posted.
                if (stockMove && part.Length > 0)
                {
                    warehouse = type == "ByProduct" ? OutputWarehouse(p.Warehouse, o, s) : MaterialWarehouse(p.Warehouse, o, s);
                    if (!flags.NonStock)
                    {
                        // An issue takes stock out, while returns and by-products put it back in.
                        // The shortage check applies to issues only, and is skipped when the
                        // posting allows negative stock.
                        double delta = type == "Issue" ? -p.Qty : p.Qty;
                        string reason = DescribeType(type) + " " + (o.BatchNumber ?? o.OrderNumber)
                                      + (string.IsNullOrWhiteSpace(p.LotNumber) ? "" : " lot " + p.LotNumber.Trim());
                        MoveStock(cn, part, warehouse, delta, unitCost, o.OrderNumber, reason, user,
                            type == "Issue" && !p.AllowNegativeStock);
                    }
                    stockPosted = true;
                }

                // The ledger row carries the line's stage, whatever stage the batch is currently
                // on.
                int id = InsertTransaction(cn, o, line.Id, type, line.StageNo, p.ShiftId, part.Length > 0 ? part : null,
                    p.LotNumber, warehouse, qty, unitCost, value, stockPosted, p.Notes, user);
                // The signed quantity and value feed the line's ActualQty and the order's cost
                // bucket. A return of material worth -6.6, for example, lowers MaterialCost by
                // 6.6.
                AddToLine(cn, line.Id, qty);
                AddToBucket(cn, o.Id, lineType, value);
                // The first booking on a Released batch moves it to Running.
                if (o.Status == "Released") MakeRunning(cn, o.Id);
                return new ProdPostResult { TransactionId = id, Value = value };
            });
        }

        /// <summary>
        /// Books good and rejected units made by a batch. Good units go into stock at the standard unit cost,
        /// or wait for QC release when the settings require it.
        /// </summary>
        public ProdPostResult BookOutput(ProdOutput output, string user)
        {
            if (output == null) throw new ArgumentNullException("output");
            // Both quantities must be 0 or more, and at least one of them must be above 0.
            if (output.GoodQty < 0 || output.RejectQty < 0) throw new ArgumentException("Quantities can't be negative.");
            if (output.GoodQty <= 0 && output.RejectQty <= 0) throw new ArgumentException("Enter the good or rejected units.");

            return InScope(cn =>
            {
                LockedOrder o = LockOrderRow(cn, output.OrderId, true);
                RequirePostable(o);
                // Once QC has rejected a batch, only reject quantities can be booked on it.
                if (output.GoodQty > 0 && o.QcStatus == "Rejected")
                    throw new InvalidOperationException("QC rejected this batch, so its units can only be booked as rejects.");
                ProdSettings s = ReadSettings(cn, null);
                ItemFlags flags = ReadItemFlags(cn, o.PartNumber);
                if (!flags.Exists)
                    throw new InvalidOperationException(o.PartNumber + " is no longer a stock item.");
                if (flags.Serialised)
                    throw new InvalidOperationException(o.PartNumber + " has serial numbers; serial-numbered items can't be made in production yet.");
                if (flags.HasAliases)
                    throw new InvalidOperationException(o.PartNumber + " has sizes or colours (aliases); those can't be made in production yet.");

                var result = new ProdPostResult();
                if (output.GoodQty > 0)
                {
                    // Good units are valued at the batch's planned cost per unit, not at what has
                    // actually been spent. Whatever differs is left for CloseBatch to book as
                    // variance.
                    double unitCost = StandardUnitCost(cn, o);
                    double value = Math.Round(output.GoodQty * unitCost, 4);
                    string warehouse = OutputWarehouse(output.Warehouse, o, s);
                    // Units are held when settings require a QC release and this batch hasn't been
                    // released yet. The receipt is written with StockPosted false either way, and
                    // PostReceipt sets it once the units reach stock.
                    bool held = s.RequireQcRelease && o.QcStatus != "Released";
                    // The batch number is recorded as the lot of the finished units.
                    int id = InsertTransaction(cn, o, null, "Receipt", null, output.ShiftId, o.PartNumber, o.BatchNumber,
                        warehouse, output.GoodQty, unitCost, value, false, output.Notes, user);
                    if (!held) PostReceipt(cn, o, id, user);
                    // GoodQty goes up even while the units are held; RejectHeldReceipts moves them
                    // across if QC later rejects the batch.
                    Exec(cn, "UPDATE dbo.ProdOrder SET GoodQty = GoodQty + @q WHERE Id = @id", o.Id,
                        new Tuple<string, double>("@q", output.GoodQty));
                    result.TransactionId = id;
                    result.Value = value;
                    result.HeldForQc = held;
                }
                if (output.RejectQty > 0)
                {
                    // Rejects carry no warehouse, no cost and no value, and never move stock.
                    int id = InsertTransaction(cn, o, null, "Reject", null, output.ShiftId, o.PartNumber, o.BatchNumber,
                        null, output.RejectQty, 0, 0, false, output.Notes, user);
                    Exec(cn, "UPDATE dbo.ProdOrder SET RejectQty = RejectQty + @q WHERE Id = @id", o.Id,
                        new Tuple<string, double>("@q", output.RejectQty));
                    // When both good and rejected units are booked, the id returned is the
                    // receipt's.
                    if (result.TransactionId == 0) result.TransactionId = id;
                }
                if (o.Status == "Released") MakeRunning(cn, o.Id);
                return result;
            });
        }

        /// <summary>
        /// Reads the order without an update lock, since nothing is changed.
        /// </summary>
        public double GetStandardUnitCost(int orderId)
        {
            using (SqlConnection cn = Open())
                return StandardUnitCost(cn, LockOrderRow(cn, orderId, false));
        }

        /// <summary>Good units booked but still waiting for QC release before they go into stock.</summary>
        public double GetHeldQty(int orderId)
        {
            // The sum of receipts still waiting with StockPosted = 0, or 0 when there are none.
            using (SqlConnection cn = Open())
            using (SqlCommand cmd = new SqlCommand(HeldSql("ISNULL(SUM(Qty), 0)"), cn))
            {
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = orderId;
                return Convert.ToDouble(cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// Sums on-hand over matching warehouse rows, trimmed; no rows give 0.
        /// </summary>
        public double GetStockOnHand(string partNumber, string warehouse)
        {
            using (SqlConnection cn = Open())
            using (SqlCommand cmd = new SqlCommand("SELECT ISNULL(SUM(OnHandQty), 0) FROM dbo.InventoryWarehouse "
                + "WHERE PartNumber = @p AND WareHouse = @w", cn))
            {
                cmd.Parameters.Add("@p", SqlDbType.NVarChar, 30).Value = (partNumber ?? "").Trim();
                cmd.Parameters.Add("@w", SqlDbType.NVarChar, 30).Value = (warehouse ?? "").Trim();
                return Convert.ToDouble(cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// The ids are collected and the reader is closed first, because PostReceipt runs further
        /// commands on the same connection. They are posted in id order.
        /// </summary>
        private void PostHeldReceipts(SqlConnection cn, LockedOrder o, string user)
        {
            var ids = new List<int>();
            using (SqlCommand cmd = new SqlCommand(HeldSql("Id") + " ORDER BY Id", cn))
            {
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = o.Id;
                using (SqlDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                        ids.Add(r.GetInt32(0));
            }
            foreach (int id in ids)
                PostReceipt(cn, o, id, user);
        }

        /// <summary>Held receipts of a rejected batch become rejects and never reach stock.</summary>
        private static void RejectHeldReceipts(SqlConnection cn, int orderId)
        {
            // @q is summed before the UPDATE turns those receipts into rejects; summed afterwards
            // it would be 0. The held units move from good to rejected. For example, 40 held with
            // GoodQty 100 and RejectQty 5 give 60 and 45. Values become 0, and the notes gain a
            // suffix, cut to 255 characters.
            string sql = "DECLARE @q float = (" + HeldSql("ISNULL(SUM(Qty), 0)") + "); "
                       + "UPDATE dbo.ProdTransaction SET TransType = N'Reject', Value = 0, "
                       + "Notes = LEFT(ISNULL(Notes + N' - ', N'') + N'held for QC, rejected by QC', 255) "
                       + "WHERE OrderId = @id AND TransType = N'Receipt' AND StockPosted = 0; "
                       + "UPDATE dbo.ProdOrder SET GoodQty = GoodQty - @q, RejectQty = RejectQty + @q WHERE Id = @id;";
            using (SqlCommand cmd = new SqlCommand(sql, cn))
            {
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = orderId;
                cmd.ExecuteNonQuery();
            }
        }

        private static string HeldSql(string what)
        {
            return "SELECT " + what + " FROM dbo.ProdTransaction WHERE OrderId = @id AND TransType = N'Receipt' "
                 + "AND StockPosted = 0";
        }

        /// <summary>Puts one receipt's units into stock and adds its value to what the batch has delivered.</summary>
        private static void PostReceipt(SqlConnection cn, LockedOrder o, int transactionId, string user)
        {
            // UPDLOCK and the StockPosted = 0 filter make a second call for a receipt that is
            // already posted read nothing and return, so the same units never reach stock twice.
            string warehouse;
            double qty, unitCost, value;
            using (SqlCommand cmd = new SqlCommand("SELECT Warehouse, Qty, UnitCost, Value FROM dbo.ProdTransaction "
                + "WITH (UPDLOCK) WHERE Id = @t AND StockPosted = 0", cn))
            {
                cmd.Parameters.Add("@t", SqlDbType.Int).Value = transactionId;
                using (SqlDataReader r = cmd.ExecuteReader())
                {
                    if (!r.Read()) return;
                    warehouse = Str(r, 0);
                    qty = r.GetDouble(1);
                    unitCost = r.GetDouble(2);
                    value = r.GetDouble(3);
                }
            }

            // Stock moves in without a shortage check. A cost above 0 also becomes the item's last
            // received cost, which ItemCost then uses for later recipes and issues.
            if (!ReadItemFlags(cn, o.PartNumber).NonStock)
            {
                MoveStock(cn, o.PartNumber, warehouse, qty, unitCost, o.OrderNumber,
                    "Made in batch " + (o.BatchNumber ?? o.OrderNumber), user, false);
                if (unitCost > 0)
                {
                    using (SqlCommand cmd = new SqlCommand("UPDATE dbo.Inventory SET LastReceivedCost = @c, "
                        + "LastReceivedDate = GETDATE() WHERE PartNumber = @p; UPDATE dbo.InventoryWarehouse "
                        + "SET LastReceivedCost = @c WHERE PartNumber = @p AND WareHouse = @w;", cn))
                    {
                        cmd.Parameters.Add("@c", SqlDbType.Float).Value = unitCost;
                        cmd.Parameters.Add("@p", SqlDbType.NVarChar, 30).Value = o.PartNumber;
                        cmd.Parameters.Add("@w", SqlDbType.NVarChar, 30).Value = warehouse ?? "";
                        cmd.ExecuteNonQuery();
                    }
                }
            }

            // Even a non-stock item's receipt is marked as posted, and its value counts towards
            // ReceivedValue.
            using (SqlCommand cmd = new SqlCommand("UPDATE dbo.ProdTransaction SET StockPosted = 1 WHERE Id = @t; "
                + "UPDATE dbo.ProdOrder SET ReceivedValue = ReceivedValue + @v WHERE Id = @id;", cn))
            {
                cmd.Parameters.Add("@t", SqlDbType.Int).Value = transactionId;
                cmd.Parameters.Add("@v", SqlDbType.Float).Value = value;
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = o.Id;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Closes a batch: whatever cost is left in it after its receipts is booked as a variance.
        /// Returns the variance.
        /// </summary>
        public double CloseBatch(int orderId, string user)
        {
            // Closing is refused while any receipt still waits for QC.
            return InScope(cn =>
            {
                LockedOrder o = LockOrderRow(cn, orderId, true);
                string problem = ProductionRules.StatusChangeProblem(o.Status, "Closed");
                if (problem != null) throw new InvalidOperationException(problem);

                using (SqlCommand cmd = new SqlCommand(HeldSql("COUNT(*)"), cn))
                {
                    cmd.Parameters.Add("@id", SqlDbType.Int).Value = o.Id;
                    if ((int)cmd.ExecuteScalar() > 0)
                        throw new InvalidOperationException("Good units are waiting for QC. Release or reject the "
                            + "batch in QC before closing it.");
                }

                double variance;
                // Prior variance is subtracted as well, so only the difference not yet booked is
                // found. For example, material 200 plus labour 150, minus a 20 credit, minus 300
                // received, minus 0 variance gives 30, booked as "Cost more than planned".
                using (SqlCommand cmd = new SqlCommand("SELECT MaterialCost + PackagingCost + LabourCost + OverheadCost "
                    + "- ByProductCredit - ReceivedValue - VarianceValue FROM dbo.ProdOrder WHERE Id = @id", cn))
                {
                    cmd.Parameters.Add("@id", SqlDbType.Int).Value = o.Id;
                    variance = Math.Round(Convert.ToDouble(cmd.ExecuteScalar()), 4);
                }

                // Amounts below half a cent either way, such as 0.004, are left unbooked.
                if (Math.Abs(variance) >= 0.005)
                {
                    // The variance row has no quantity or cost, only a value, and that value is
                    // added to VarianceValue.
                    InsertTransaction(cn, o, null, "Variance", null, null, null, null, null, 0, 0, variance, false,
                        variance > 0 ? "Cost more than planned" : "Cost less than planned", user);
                    Exec(cn, "UPDATE dbo.ProdOrder SET VarianceValue = VarianceValue + @q WHERE Id = @id", o.Id,
                        new Tuple<string, double>("@q", variance));
                }

                using (SqlCommand cmd = new SqlCommand("UPDATE dbo.ProdOrder SET Status = N'Closed', ClosedBy = @u, "
                    + "ClosedDate = GETDATE() WHERE Id = @id", cn))
                {
                    cmd.Parameters.Add("@id", SqlDbType.Int).Value = o.Id;
                    cmd.Parameters.Add("@u", SqlDbType.NVarChar, 50).Value = user ?? "";
                    cmd.ExecuteNonQuery();
                }
                return variance;
            });
        }

        /// <summary>
        /// A snapshot of the order as read under the lock. Updates made later in the same call
        /// don't refresh it.
        /// </summary>
        private class LockedOrder
        {
            public int Id;
            public string OrderNumber, BatchNumber, PartNumber, Warehouse;
            public double PlannedQty;
            public string Status, QcStatus;
            public int? LineId, RecipeId;
        }

        /// <summary>
        /// The parts of an order line that Post needs.
        /// </summary>
        private class LineInfo
        {
            public int Id; public string LineType, PartNumber, Description;
            public int? StageNo; public double UnitCost; public bool LotTracked;
        }

        /// <summary>
        /// All false by default. Exists false means the part isn't in Inventory.
        /// </summary>
        private class ItemFlags
        {
            public bool Exists, NonStock, Serialised, HasAliases;
        }

        /// <summary>
        /// Runs the work in one read-committed transaction scope on one connection. If the transaction
        /// was promoted to a distributed one (a second connection joined it), nothing is committed.
        /// </summary>
        private T InScope<T>(Func<SqlConnection, T> work)
        {
            // Read committed with a 120-second timeout. Required joins a transaction the caller
            // already has. If work throws, or the check below throws, Complete is never reached
            // and disposing the scope rolls everything back.
            var opts = new System.Transactions.TransactionOptions
            {
                IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted,
                Timeout = TimeSpan.FromSeconds(120)
            };
            using (var scope = new System.Transactions.TransactionScope(
                System.Transactions.TransactionScopeOption.Required, opts))
            {
                T result;
                using (SqlConnection cn = Open())
                {
                    result = work(cn);
                    // A non-empty DistributedIdentifier means a second connection has joined the
                    // transaction.
                    if (System.Transactions.Transaction.Current.TransactionInformation.DistributedIdentifier != Guid.Empty)
                        throw new InvalidOperationException("A second database connection joined the transaction, "
                            + "so nothing was saved.");
                }
                scope.Complete();
                return result;
            }
        }

        /// <summary>Reads the order, optionally holding its row under the work.</summary>
        private static LockedOrder LockOrderRow(SqlConnection cn, int orderId, bool updLock = true)
        {
            // {0} becomes the lock hint, or nothing. Passing false just reads the row, as
            // GetStandardUnitCost does.
            const string sql = "SELECT Id, OrderNumber, BatchNumber, PartNumber, Warehouse, PlannedQty, Status, "
                             + "QcStatus, LineId, RecipeId FROM dbo.ProdOrder "
                             + "{0}WHERE Id = @id";
            using (SqlCommand cmd = new SqlCommand(string.Format(sql, updLock ? "WITH (UPDLOCK, ROWLOCK) " : ""), cn))
            {
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = orderId;
                using (SqlDataReader r = cmd.ExecuteReader())
                {
                    if (!r.Read()) throw new InvalidOperationException("That batch no longer exists.");
                    return new LockedOrder
                    {
                        Id = r.GetInt32(0),
                        OrderNumber = r.GetString(1),
                        BatchNumber = Str(r, 2),
                        PartNumber = r.GetString(3),
                        Warehouse = Str(r, 4),
                        PlannedQty = r.GetDouble(5),
                        Status = r.GetString(6),
                        QcStatus = r.GetString(7),
                        LineId = Int(r, 8),
                        RecipeId = Int(r, 9)
                    };
                }
            }
        }

        /// <summary>
        /// ProductionRules.CanPost decides which statuses accept bookings.
        /// </summary>
        private static void RequirePostable(LockedOrder o)
        {
            if (!ProductionRules.CanPost(o.Status))
                throw new InvalidOperationException("Nothing can be booked on a batch that is "
                    + ProductionRules.Describe(o.Status) + ".");
        }

        /// <summary>
        /// Also matching OrderId means a line of another batch comes back as null.
        /// </summary>
        private static LineInfo ReadLine(SqlConnection cn, int orderId, int lineId)
        {
            const string sql = "SELECT Id, LineType, StageNo, PartNumber, Description, UnitCost, LotTracked "
                             + "FROM dbo.ProdOrderLine WHERE Id = @l AND OrderId = @o";
            using (SqlCommand cmd = new SqlCommand(sql, cn))
            {
                cmd.Parameters.Add("@l", SqlDbType.Int).Value = lineId;
                cmd.Parameters.Add("@o", SqlDbType.Int).Value = orderId;
                return ReadLineInfo(cmd);
            }
        }

        private static LineInfo ReadLastLine(SqlConnection cn, int orderId)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT TOP 1 Id, LineType, StageNo, PartNumber, Description, "
                + "UnitCost, LotTracked FROM dbo.ProdOrderLine WHERE OrderId = @o ORDER BY Id DESC", cn))
            {
                cmd.Parameters.Add("@o", SqlDbType.Int).Value = orderId;
                return ReadLineInfo(cmd);
            }
        }

        /// <summary>
        /// Returns null when the query finds no row.
        /// </summary>
        private static LineInfo ReadLineInfo(SqlCommand cmd)
        {
            using (SqlDataReader r = cmd.ExecuteReader())
            {
                if (!r.Read()) return null;
                return new LineInfo
                {
                    Id = r.GetInt32(0),
                    LineType = r.GetString(1),
                    StageNo = Int(r, 2),
                    PartNumber = Str(r, 3),
                    Description = Str(r, 4),
                    UnitCost = r.GetDouble(5),
                    LotTracked = r.GetBoolean(6)
                };
            }
        }

        /// <summary>Which line types a posting of each movement is allowed to land on.</summary>
        private static bool LineTypeFits(string transType, string lineType)
        {
            // Issues and returns land only on material or packaging lines. Labour, overhead and
            // by-products each need a line of their own type, and any other type fits nothing.
            switch (transType)
            {
                case "Issue":
                case "Return": return lineType == "Material" || lineType == "Packaging";
                case "Labour": return lineType == "Labour";
                case "Overhead": return lineType == "Overhead";
                case "ByProduct": return lineType == "ByProduct";
                default: return false;
            }
        }

        /// <summary>
        /// Used both in error messages and in the stock adjustment reason.
        /// </summary>
        private static string DescribeType(string transType)
        {
            switch (transType)
            {
                case "Issue": return "Issue to batch";
                case "Return": return "Return from batch";
                case "ByProduct": return "By-product of batch";
                case "Labour": return "Labour";
                case "Overhead": return "Overhead";
                default: return transType;
            }
        }

        /// <summary>
        /// OBJECT_ID guards the alias check, so a database without the InventoryAlias table reports
        /// no aliases. NULL flags count as false, and a missing item returns Exists false.
        /// </summary>
        private static ItemFlags ReadItemFlags(SqlConnection cn, string partNumber)
        {
            const string sql = "SELECT TOP 1 ISNULL(NonStockItem, 0), ISNULL(Serialised, 0), "
                             + "CASE WHEN OBJECT_ID(N'dbo.InventoryAlias', N'U') IS NULL THEN 0 "
                             + "     WHEN EXISTS (SELECT 1 FROM dbo.InventoryAlias a WHERE a.Itemcode = i.PartNumber) THEN 1 "
                             + "ELSE 0 END FROM dbo.Inventory i WHERE i.PartNumber = @p";
            using (SqlCommand cmd = new SqlCommand(sql, cn))
            {
                cmd.Parameters.Add("@p", SqlDbType.NVarChar, 30).Value = (partNumber ?? "").Trim();
                using (SqlDataReader r = cmd.ExecuteReader())
                {
                    if (!r.Read()) return new ItemFlags();
                    return new ItemFlags
                    {
                        Exists = true,
                        NonStock = Convert.ToBoolean(r.GetValue(0)),
                        Serialised = Convert.ToBoolean(r.GetValue(1)),
                        HasAliases = Convert.ToInt32(r.GetValue(2)) == 1
                    };
                }
            }
        }

        /// <summary>
        /// Sums every posting on the line, returns included as negatives. An aggregate always
        /// yields one row, so Read always succeeds.
        /// </summary>
        private static Tuple<double, double> NetBooked(SqlConnection cn, int lineId)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT ISNULL(SUM(Qty), 0), ISNULL(SUM(Value), 0) "
                + "FROM dbo.ProdTransaction WHERE OrderLineId = @l", cn))
            {
                cmd.Parameters.Add("@l", SqlDbType.Int).Value = lineId;
                using (SqlDataReader r = cmd.ExecuteReader())
                {
                    r.Read();
                    return new Tuple<double, double>(r.GetDouble(0), r.GetDouble(1));
                }
            }
        }

        /// <summary>The planned cost of one finished unit: the planned cost of the batch over its size.</summary>
        private static double StandardUnitCost(SqlConnection cn, LockedOrder o)
        {
            // By-product lines are subtracted. For example, material 100 at 2 plus labour 10 at 15
            // minus a by-product 20 at 1 gives 330; over 500 planned units that is 0.66. Unplanned
            // lines, planned at 0, add nothing. Zero planned quantity or a cost of 0 or less gives
            // 0, and the result is rounded to 6 places.
            using (SqlCommand cmd = new SqlCommand(
                "SELECT ISNULL(SUM(CASE WHEN LineType = N'ByProduct' THEN -1 ELSE 1 END * PlannedQty * UnitCost), 0) "
                + "FROM dbo.ProdOrderLine WHERE OrderId = @id", cn))
            {
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = o.Id;
                double cost = Convert.ToDouble(cmd.ExecuteScalar());   // can't be null: the line query is an aggregate
                return o.PlannedQty > 0 && cost > 0 ? Math.Round(cost / o.PlannedQty, 6) : 0;
            }
        }

        private static string MaterialWarehouse(string chosen, LockedOrder o, ProdSettings s)
        {
            // Material comes from the warehouse chosen, then the raw material warehouse, then the
            // batch's warehouse, then the default.
            string w = FirstFilled(chosen, s.RawMaterialWarehouse, o.Warehouse, s.DefaultWarehouse);
            if (w == null) throw new ArgumentException("Choose the warehouse the material comes from.");
            return w;
        }

        private static string OutputWarehouse(string chosen, LockedOrder o, ProdSettings s)
        {
            // Output goes to the warehouse chosen, then the batch's warehouse, then the default.
            string w = FirstFilled(chosen, o.Warehouse, s.DefaultWarehouse);
            if (w == null) throw new ArgumentException("Choose the warehouse the units go to.");
            return w;
        }

        /// <summary>
        /// Returns the first value that isn't blank, trimmed, or null when every value is blank.
        /// </summary>
        private static string FirstFilled(params string[] values)
        {
            foreach (string v in values) if (!string.IsNullOrWhiteSpace(v)) return v.Trim();
            return null;
        }

        /// <summary>Moves stock through the item's own rules, leaving an adjustment the warehouse can see.</summary>
        private static void MoveStock(SqlConnection cn, string part, string warehouse, double delta,
            double unitCost, string orderNumber, string reason, string user, bool refuseShortage)
        {
            // The warehouse row is made sure to exist first, then read under an update lock so
            // moves on the same part and warehouse wait for each other. For example, 12 on hand
            // and an issue of 15 give -3, and that is refused. The warehouse quantity is then set,
            // the item quantity updated from it, and an adjustment with before and after is
            // written.
            InventoryDL.EnsureInventoryWarehouse(part, warehouse, cn);
            using (SqlCommand cmd = new SqlCommand(
                "SELECT ISNULL(SUM(OnHandQty), 0) FROM dbo.InventoryWarehouse WITH (UPDLOCK, ROWLOCK) "
                + "WHERE PartNumber = @p AND WareHouse = @w", cn))
            {
                cmd.Parameters.Add("@p", SqlDbType.NVarChar, 30).Value = part;
                cmd.Parameters.Add("@w", SqlDbType.NVarChar, 30).Value = warehouse;
                double before = Convert.ToDouble(cmd.ExecuteScalar());
                double after = before + delta;
                // Issuing more than a warehouse holds is refused, not half-posted.
                if (refuseShortage && delta < 0 && after < -0.000001)
                    throw new ProdStockShortageException(part, warehouse, before, -delta);
                reason = Truncate(reason, 255);
                InventoryDL.UpdateInventoryWarehouseQtyOHSETA(part, after, warehouse, reason, cn);
                InventoryDL.UpdateInventoryQtyFromWarehouse(part, reason, cn);
                InventoryDL.InsertStockAdjustment(warehouse, part, before, after, StockTransactionType,
                    Truncate(orderNumber, 30), reason, unitCost, user, cn);
            }
        }

        /// <summary>
        /// OUTPUT inserted.Id returns the new id. The plant line always comes from the order, and
        /// the lot is trimmed and cut to 30 characters; blank text becomes NULL.
        /// </summary>
        private static int InsertTransaction(SqlConnection cn, LockedOrder o, int? orderLineId, string type,
            int? stageNo, int? shiftId, string part, string lot, string warehouse, double qty,
            double unitCost, double value, bool stockPosted, string notes, string user)
        {
            const string sql = "INSERT INTO dbo.ProdTransaction (OrderId, OrderLineId, TransType, StageNo, "
                             + "LineId, ShiftId, PartNumber, LotNumber, Warehouse, Qty, UnitCost, Value, "
                             + "StockPosted, Notes, CreatedBy) OUTPUT inserted.Id VALUES "
                             + "(@o, @l, @t, @s, @line, @shift, @p, @lot, @w, @q, @c, @v, @sp, @n, @u)";
            using (SqlCommand cmd = new SqlCommand(sql, cn))
            {
                cmd.Parameters.Add("@o", SqlDbType.Int).Value = o.Id;
                cmd.Parameters.Add("@l", SqlDbType.Int).Value = DbVal(orderLineId);
                cmd.Parameters.Add("@t", SqlDbType.NVarChar, 20).Value = type;
                cmd.Parameters.Add("@s", SqlDbType.Int).Value = DbVal(stageNo);
                cmd.Parameters.Add("@line", SqlDbType.Int).Value = DbVal(o.LineId);
                cmd.Parameters.Add("@shift", SqlDbType.Int).Value = DbVal(shiftId);
                cmd.Parameters.Add("@p", SqlDbType.NVarChar, 30).Value = DbText(part);
                cmd.Parameters.Add("@lot", SqlDbType.NVarChar, 30).Value = DbText(Truncate((lot ?? "").Trim(), 30));
                cmd.Parameters.Add("@w", SqlDbType.NVarChar, 30).Value = DbText(warehouse);
                cmd.Parameters.Add("@q", SqlDbType.Float).Value = qty;
                cmd.Parameters.Add("@c", SqlDbType.Float).Value = unitCost;
                cmd.Parameters.Add("@v", SqlDbType.Float).Value = value;
                cmd.Parameters.Add("@sp", SqlDbType.Bit).Value = stockPosted;
                cmd.Parameters.Add("@n", SqlDbType.NVarChar, 255).Value = DbText(Truncate(notes, 255));
                cmd.Parameters.Add("@u", SqlDbType.NVarChar, 50).Value = user ?? "";
                return (int)cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Adds the signed quantity, so returns and hours taken off lower ActualQty.
        /// </summary>
        private static void AddToLine(SqlConnection cn, int lineId, double qty)
        {
            using (SqlCommand cmd = new SqlCommand("UPDATE dbo.ProdOrderLine SET ActualQty = ActualQty + @q WHERE Id = @l", cn))
            {
                cmd.Parameters.Add("@l", SqlDbType.Int).Value = lineId;
                cmd.Parameters.Add("@q", SqlDbType.Float).Value = qty;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>Posted value lands in the batch's own costing bucket, not in the accounts.</summary>
        private static void AddToBucket(SqlConnection cn, int orderId, string lineType, double value)
        {
            // The column comes from a fixed list, and any other line type throws before any update
            // runs.
            string column;
            switch (lineType)
            {
                case "Material": column = "MaterialCost"; break;
                case "Packaging": column = "PackagingCost"; break;
                case "Labour": column = "LabourCost"; break;
                case "Overhead": column = "OverheadCost"; break;
                case "ByProduct": column = "ByProductCredit"; break;
                default: throw new ArgumentException("Unknown line type '" + lineType + "'.");
            }
            Exec(cn, "UPDATE dbo.ProdOrder SET " + column + " = " + column + " + @q WHERE Id = @id", orderId,
                new Tuple<string, double>("@q", value));
        }

        /// <summary>A released batch that's taken its first booking is underway, whether or not anyone clicked Start.</summary>
        private static void MakeRunning(SqlConnection cn, int orderId)
        {
            // Only changes the batch while it is still Released.
            using (SqlCommand cmd = new SqlCommand("UPDATE dbo.ProdOrder SET Status = N'Running', "
                + "StartedDate = ISNULL(StartedDate, GETDATE()) WHERE Id = @id AND Status = N'Released'", cn))
            {
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = orderId;
                cmd.ExecuteNonQuery();
            }
        }

        private static void Exec(SqlConnection cn, string sql, int orderId, params Tuple<string, double>[] p)
        {
            using (SqlCommand cmd = new SqlCommand(sql, cn))
            {
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = orderId;
                foreach (Tuple<string, double> x in p)
                    cmd.Parameters.Add(x.Item1, SqlDbType.Float).Value = x.Item2;
                cmd.ExecuteNonQuery();
            }
        }
    }
}
