/*
 * Creates the production module's tables in the main database on the first run, and adds later
 * columns, using one T-SQL batch in which every step first checks whether its object already
 * exists. Ensure opens a connection, takes an exclusive application lock named for this schema,
 * runs the batch and commits. The lock belongs to the transaction, so a second caller blocks until
 * the first has committed, then finds every table present and changes nothing. When an ambient
 * System.Transactions transaction is active, no local transaction is started and the work, lock
 * included, joins the ambient one. Any failure rolls back the local transaction and rethrows.
 */
using System;
using System.Data.SqlClient;
using System.Transactions;
using MelvinixDataLib;

namespace BravaZo.Data
{
    /// <summary>
    /// Adds the production module's `Prod*` tables to the main database.
    /// Kept as a single idempotent T-SQL batch so adding the module is re-runnable on any server.
    /// </summary>
    public static class ProductionSchema
    {
        /// <summary>
        /// Each CREATE sits behind an OBJECT_ID check, so an existing table is left exactly as it
        /// is, columns included. A column added later needs its own COL_LENGTH-guarded ALTER, as
        /// VarianceValue has at the end. Blocks run in foreign-key order: lines and shifts first,
        /// then recipes and their children, then orders and order lines, and last the transactions,
        /// QC results and downtime that point at them. Moving a block above a table it references
        /// makes its CREATE fail. ProdSettings is held to one row by CHECK (Id = 1), and its seed
        /// INSERT runs only inside the create block, so reruns never add a second row.
        /// </summary>
        private const string Sql = @"
IF OBJECT_ID(N'dbo.ProdSettings', N'U') IS NULL
BEGIN
    CREATE TABLE dbo.ProdSettings (
        Id int NOT NULL CONSTRAINT PK_ProdSettings PRIMARY KEY CONSTRAINT CK_ProdSettings_OneRow CHECK (Id = 1),
        OrderPrefix nvarchar(10) NOT NULL CONSTRAINT DF_ProdSettings_OrderPrefix DEFAULT (N'PB'),
        NextOrderNumber int NOT NULL CONSTRAINT DF_ProdSettings_NextOrderNumber DEFAULT (1),
        BatchFormat nvarchar(30) NOT NULL CONSTRAINT DF_ProdSettings_BatchFormat DEFAULT (N'{line}{yy}{ddd}-{seq}'),
        DefaultWarehouse nvarchar(30) NULL,
        RawMaterialWarehouse nvarchar(30) NULL,
        DefaultLabourRate float NOT NULL CONSTRAINT DF_ProdSettings_DefaultLabourRate DEFAULT (0),
        RequireQcRelease bit NOT NULL CONSTRAINT DF_ProdSettings_RequireQcRelease DEFAULT (1),
        WipAccount nvarchar(30) NULL,
        LabourRecoveryAccount nvarchar(30) NULL,
        OverheadRecoveryAccount nvarchar(30) NULL,
        VarianceAccount nvarchar(30) NULL,
        RejectAccount nvarchar(30) NULL);
    INSERT INTO dbo.ProdSettings (Id) VALUES (1);
END;

IF OBJECT_ID(N'dbo.ProdPlantLine', N'U') IS NULL
BEGIN
    CREATE TABLE dbo.ProdPlantLine (
        Id int IDENTITY(1,1) NOT NULL CONSTRAINT PK_ProdPlantLine PRIMARY KEY,
        Code nvarchar(10) NOT NULL,
        Name nvarchar(100) NOT NULL,
        LineKind nvarchar(30) NULL,
        RatedUnitsPerHour float NOT NULL CONSTRAINT DF_ProdPlantLine_Rated DEFAULT (0),
        CostPerHour float NOT NULL CONSTRAINT DF_ProdPlantLine_CostPerHour DEFAULT (0),
        CrewSize int NOT NULL CONSTRAINT DF_ProdPlantLine_CrewSize DEFAULT (0),
        Warehouse nvarchar(30) NULL,
        Active bit NOT NULL CONSTRAINT DF_ProdPlantLine_Active DEFAULT (1),
        Notes nvarchar(max) NULL);
    CREATE UNIQUE INDEX UX_ProdPlantLine_Code ON dbo.ProdPlantLine (Code);
END;

IF OBJECT_ID(N'dbo.ProdShift', N'U') IS NULL
BEGIN
    CREATE TABLE dbo.ProdShift (
        Id int IDENTITY(1,1) NOT NULL CONSTRAINT PK_ProdShift PRIMARY KEY,
        Name nvarchar(30) NOT NULL,
        StartTime time(0) NOT NULL,
        EndTime time(0) NOT NULL,
        Active bit NOT NULL CONSTRAINT DF_ProdShift_Active DEFAULT (1));
    CREATE UNIQUE INDEX UX_ProdShift_Name ON dbo.ProdShift (Name);
END;

IF OBJECT_ID(N'dbo.ProdRecipe', N'U') IS NULL
BEGIN
    CREATE TABLE dbo.ProdRecipe (
        Id int IDENTITY(1,1) NOT NULL CONSTRAINT PK_ProdRecipe PRIMARY KEY,
        PartNumber nvarchar(30) NOT NULL,
        Name nvarchar(100) NOT NULL,
        Version int NOT NULL CONSTRAINT DF_ProdRecipe_Version DEFAULT (1),
        OutputQty float NOT NULL CONSTRAINT DF_ProdRecipe_OutputQty DEFAULT (1),
        OutputUnit nvarchar(15) NULL,
        ExpectedYieldPct float NOT NULL CONSTRAINT DF_ProdRecipe_ExpectedYieldPct DEFAULT (100),
        ShelfLifeDays int NULL,
        DefaultLineId int NULL CONSTRAINT FK_ProdRecipe_Line REFERENCES dbo.ProdPlantLine (Id),
        Active bit NOT NULL CONSTRAINT DF_ProdRecipe_Active DEFAULT (1),
        Notes nvarchar(max) NULL,
        CreatedBy nvarchar(50) NOT NULL,
        CreatedDate datetime NOT NULL CONSTRAINT DF_ProdRecipe_CreatedDate DEFAULT (GETDATE()),
        ModifiedBy nvarchar(50) NULL,
        ModifiedDate datetime NULL,
        CONSTRAINT CK_ProdRecipe_OutputQty CHECK (OutputQty > 0),
        CONSTRAINT CK_ProdRecipe_Yield CHECK (ExpectedYieldPct > 0 AND ExpectedYieldPct <= 100));
    CREATE UNIQUE INDEX UX_ProdRecipe_PartNumber_Version ON dbo.ProdRecipe (PartNumber, Version);
END;

IF OBJECT_ID(N'dbo.ProdRecipeStage', N'U') IS NULL
BEGIN
    CREATE TABLE dbo.ProdRecipeStage (
        Id int IDENTITY(1,1) NOT NULL CONSTRAINT PK_ProdRecipeStage PRIMARY KEY,
        RecipeId int NOT NULL CONSTRAINT FK_ProdRecipeStage_Recipe REFERENCES dbo.ProdRecipe (Id) ON DELETE CASCADE,
        StageNo int NOT NULL,
        Name nvarchar(100) NOT NULL,
        LineId int NULL CONSTRAINT FK_ProdRecipeStage_Line REFERENCES dbo.ProdPlantLine (Id),
        StdHours float NOT NULL CONSTRAINT DF_ProdRecipeStage_StdHours DEFAULT (0),
        Instructions nvarchar(max) NULL);
    CREATE UNIQUE INDEX UX_ProdRecipeStage_Recipe_StageNo ON dbo.ProdRecipeStage (RecipeId, StageNo);
END;

IF OBJECT_ID(N'dbo.ProdRecipeLine', N'U') IS NULL
BEGIN
    CREATE TABLE dbo.ProdRecipeLine (
        Id int IDENTITY(1,1) NOT NULL CONSTRAINT PK_ProdRecipeLine PRIMARY KEY,
        RecipeId int NOT NULL CONSTRAINT FK_ProdRecipeLine_Recipe REFERENCES dbo.ProdRecipe (Id) ON DELETE CASCADE,
        LineType nvarchar(20) NOT NULL,
        StageNo int NULL,
        PartNumber nvarchar(30) NULL,
        Description nvarchar(100) NULL,
        Qty float NOT NULL,
        Unit nvarchar(15) NULL,
        UnitCost float NULL,
        WastePct float NOT NULL CONSTRAINT DF_ProdRecipeLine_WastePct DEFAULT (0),
        LotTracked bit NOT NULL CONSTRAINT DF_ProdRecipeLine_LotTracked DEFAULT (0),
        SortOrder int NOT NULL CONSTRAINT DF_ProdRecipeLine_SortOrder DEFAULT (0),
        CONSTRAINT CK_ProdRecipeLine_LineType CHECK (LineType IN (N'Material', N'Packaging', N'Labour', N'Overhead', N'ByProduct')),
        CONSTRAINT CK_ProdRecipeLine_Qty CHECK (Qty >= 0),
        CONSTRAINT CK_ProdRecipeLine_WastePct CHECK (WastePct >= 0 AND WastePct < 100));
    CREATE INDEX IX_ProdRecipeLine_RecipeId ON dbo.ProdRecipeLine (RecipeId);
    CREATE INDEX IX_ProdRecipeLine_PartNumber ON dbo.ProdRecipeLine (PartNumber);
END;

IF OBJECT_ID(N'dbo.ProdRecipeQcCheck', N'U') IS NULL
BEGIN
    CREATE TABLE dbo.ProdRecipeQcCheck (
        Id int IDENTITY(1,1) NOT NULL CONSTRAINT PK_ProdRecipeQcCheck PRIMARY KEY,
        RecipeId int NOT NULL CONSTRAINT FK_ProdRecipeQcCheck_Recipe REFERENCES dbo.ProdRecipe (Id) ON DELETE CASCADE,
        StageNo int NULL,
        Name nvarchar(60) NOT NULL,
        Unit nvarchar(15) NULL,
        TargetValue float NULL,
        MinValue float NULL,
        MaxValue float NULL,
        PassFailOnly bit NOT NULL CONSTRAINT DF_ProdRecipeQcCheck_PassFailOnly DEFAULT (0),
        SamplesPerBatch int NOT NULL CONSTRAINT DF_ProdRecipeQcCheck_Samples DEFAULT (1),
        Required bit NOT NULL CONSTRAINT DF_ProdRecipeQcCheck_Required DEFAULT (1),
        SortOrder int NOT NULL CONSTRAINT DF_ProdRecipeQcCheck_SortOrder DEFAULT (0));
    CREATE INDEX IX_ProdRecipeQcCheck_RecipeId ON dbo.ProdRecipeQcCheck (RecipeId);
END;

IF OBJECT_ID(N'dbo.ProdOrder', N'U') IS NULL
BEGIN
    CREATE TABLE dbo.ProdOrder (
        Id int IDENTITY(1,1) NOT NULL CONSTRAINT PK_ProdOrder PRIMARY KEY,
        OrderNumber nvarchar(20) NOT NULL,
        BatchNumber nvarchar(30) NULL,
        RecipeId int NULL CONSTRAINT FK_ProdOrder_Recipe REFERENCES dbo.ProdRecipe (Id),
        ParentOrderId int NULL CONSTRAINT FK_ProdOrder_Parent REFERENCES dbo.ProdOrder (Id),
        PartNumber nvarchar(30) NOT NULL,
        Description nvarchar(100) NULL,
        LineId int NULL CONSTRAINT FK_ProdOrder_Line REFERENCES dbo.ProdPlantLine (Id),
        Warehouse nvarchar(30) NULL,
        PlannedQty float NOT NULL,
        GoodQty float NOT NULL CONSTRAINT DF_ProdOrder_GoodQty DEFAULT (0),
        RejectQty float NOT NULL CONSTRAINT DF_ProdOrder_RejectQty DEFAULT (0),
        Status nvarchar(20) NOT NULL CONSTRAINT DF_ProdOrder_Status DEFAULT (N'Planned'),
        QcStatus nvarchar(20) NOT NULL CONSTRAINT DF_ProdOrder_QcStatus DEFAULT (N'Pending'),
        CurrentStageNo int NULL,
        CustomerNumber nvarchar(30) NULL,
        Reference nvarchar(50) NULL,
        PlannedStart datetime NULL,
        PlannedEnd datetime NULL,
        DueDate datetime NULL,
        StartedDate datetime NULL,
        CompletedDate datetime NULL,
        ProductionDate date NULL,
        ExpiryDate date NULL,
        MaterialCost float NOT NULL CONSTRAINT DF_ProdOrder_MaterialCost DEFAULT (0),
        PackagingCost float NOT NULL CONSTRAINT DF_ProdOrder_PackagingCost DEFAULT (0),
        LabourCost float NOT NULL CONSTRAINT DF_ProdOrder_LabourCost DEFAULT (0),
        OverheadCost float NOT NULL CONSTRAINT DF_ProdOrder_OverheadCost DEFAULT (0),
        ByProductCredit float NOT NULL CONSTRAINT DF_ProdOrder_ByProductCredit DEFAULT (0),
        ReceivedValue float NOT NULL CONSTRAINT DF_ProdOrder_ReceivedValue DEFAULT (0),
        QcReleasedBy nvarchar(50) NULL,
        QcReleasedDate datetime NULL,
        Notes nvarchar(max) NULL,
        CreatedBy nvarchar(50) NOT NULL,
        CreatedDate datetime NOT NULL CONSTRAINT DF_ProdOrder_CreatedDate DEFAULT (GETDATE()),
        ClosedBy nvarchar(50) NULL,
        ClosedDate datetime NULL,
        CONSTRAINT CK_ProdOrder_Status CHECK (Status IN (N'Planned', N'Released', N'Running', N'OnHold', N'Completed', N'Closed', N'Cancelled')),
        CONSTRAINT CK_ProdOrder_QcStatus CHECK (QcStatus IN (N'Pending', N'Released', N'Quarantine', N'Rejected')),
        CONSTRAINT CK_ProdOrder_PlannedQty CHECK (PlannedQty > 0));
    CREATE UNIQUE INDEX UX_ProdOrder_OrderNumber ON dbo.ProdOrder (OrderNumber);
    CREATE INDEX IX_ProdOrder_BatchNumber ON dbo.ProdOrder (BatchNumber);
    CREATE INDEX IX_ProdOrder_Status ON dbo.ProdOrder (Status, PlannedStart);
    CREATE INDEX IX_ProdOrder_Line ON dbo.ProdOrder (LineId, PlannedStart);
    CREATE INDEX IX_ProdOrder_PartNumber ON dbo.ProdOrder (PartNumber);
END;

IF OBJECT_ID(N'dbo.ProdOrderStage', N'U') IS NULL
BEGIN
    CREATE TABLE dbo.ProdOrderStage (
        Id int IDENTITY(1,1) NOT NULL CONSTRAINT PK_ProdOrderStage PRIMARY KEY,
        OrderId int NOT NULL CONSTRAINT FK_ProdOrderStage_Order REFERENCES dbo.ProdOrder (Id) ON DELETE CASCADE,
        StageNo int NOT NULL,
        Name nvarchar(100) NOT NULL,
        LineId int NULL CONSTRAINT FK_ProdOrderStage_Line REFERENCES dbo.ProdPlantLine (Id),
        Status nvarchar(20) NOT NULL CONSTRAINT DF_ProdOrderStage_Status DEFAULT (N'Pending'),
        StdHours float NOT NULL CONSTRAINT DF_ProdOrderStage_StdHours DEFAULT (0),
        ActualHours float NOT NULL CONSTRAINT DF_ProdOrderStage_ActualHours DEFAULT (0),
        StartedDate datetime NULL,
        StartedBy nvarchar(50) NULL,
        CompletedDate datetime NULL,
        CompletedBy nvarchar(50) NULL,
        CONSTRAINT CK_ProdOrderStage_Status CHECK (Status IN (N'Pending', N'Started', N'Done')));
    CREATE UNIQUE INDEX UX_ProdOrderStage_Order_StageNo ON dbo.ProdOrderStage (OrderId, StageNo);
END;

IF OBJECT_ID(N'dbo.ProdOrderLine', N'U') IS NULL
BEGIN
    CREATE TABLE dbo.ProdOrderLine (
        Id int IDENTITY(1,1) NOT NULL CONSTRAINT PK_ProdOrderLine PRIMARY KEY,
        OrderId int NOT NULL CONSTRAINT FK_ProdOrderLine_Order REFERENCES dbo.ProdOrder (Id) ON DELETE CASCADE,
        LineType nvarchar(20) NOT NULL,
        StageNo int NULL,
        PartNumber nvarchar(30) NULL,
        Description nvarchar(100) NULL,
        Unit nvarchar(15) NULL,
        PlannedQty float NOT NULL,
        ActualQty float NOT NULL CONSTRAINT DF_ProdOrderLine_ActualQty DEFAULT (0),
        UnitCost float NOT NULL CONSTRAINT DF_ProdOrderLine_UnitCost DEFAULT (0),
        LotTracked bit NOT NULL CONSTRAINT DF_ProdOrderLine_LotTracked DEFAULT (0),
        SortOrder int NOT NULL CONSTRAINT DF_ProdOrderLine_SortOrder DEFAULT (0),
        CONSTRAINT CK_ProdOrderLine_LineType CHECK (LineType IN (N'Material', N'Packaging', N'Labour', N'Overhead', N'ByProduct')));
    CREATE INDEX IX_ProdOrderLine_OrderId ON dbo.ProdOrderLine (OrderId);
END;

IF OBJECT_ID(N'dbo.ProdTransaction', N'U') IS NULL
BEGIN
    CREATE TABLE dbo.ProdTransaction (
        Id int IDENTITY(1,1) NOT NULL CONSTRAINT PK_ProdTransaction PRIMARY KEY,
        OrderId int NOT NULL CONSTRAINT FK_ProdTransaction_Order REFERENCES dbo.ProdOrder (Id),
        OrderLineId int NULL CONSTRAINT FK_ProdTransaction_OrderLine REFERENCES dbo.ProdOrderLine (Id),
        TransType nvarchar(20) NOT NULL,
        StageNo int NULL,
        LineId int NULL CONSTRAINT FK_ProdTransaction_Line REFERENCES dbo.ProdPlantLine (Id),
        ShiftId int NULL CONSTRAINT FK_ProdTransaction_Shift REFERENCES dbo.ProdShift (Id),
        PartNumber nvarchar(30) NULL,
        LotNumber nvarchar(30) NULL,
        Warehouse nvarchar(30) NULL,
        Qty float NOT NULL,
        UnitCost float NOT NULL,
        Value float NOT NULL,
        StockPosted bit NOT NULL CONSTRAINT DF_ProdTransaction_StockPosted DEFAULT (0),
        LedgerPosted bit NOT NULL CONSTRAINT DF_ProdTransaction_LedgerPosted DEFAULT (0),
        Notes nvarchar(255) NULL,
        CreatedBy nvarchar(50) NOT NULL,
        CreatedDate datetime NOT NULL CONSTRAINT DF_ProdTransaction_CreatedDate DEFAULT (GETDATE()),
        CONSTRAINT CK_ProdTransaction_TransType CHECK (TransType IN
            (N'Issue', N'Return', N'Labour', N'Overhead', N'Receipt', N'Reject', N'ByProduct', N'Variance')));
    CREATE INDEX IX_ProdTransaction_OrderId ON dbo.ProdTransaction (OrderId, CreatedDate);
    CREATE INDEX IX_ProdTransaction_PartLot ON dbo.ProdTransaction (PartNumber, LotNumber);
END;

IF OBJECT_ID(N'dbo.ProdQcResult', N'U') IS NULL
BEGIN
    CREATE TABLE dbo.ProdQcResult (
        Id int IDENTITY(1,1) NOT NULL CONSTRAINT PK_ProdQcResult PRIMARY KEY,
        OrderId int NOT NULL CONSTRAINT FK_ProdQcResult_Order REFERENCES dbo.ProdOrder (Id) ON DELETE CASCADE,
        CheckId int NULL CONSTRAINT FK_ProdQcResult_Check REFERENCES dbo.ProdRecipeQcCheck (Id),
        Name nvarchar(60) NOT NULL,
        StageNo int NULL,
        SampleNo int NOT NULL CONSTRAINT DF_ProdQcResult_SampleNo DEFAULT (1),
        Value float NULL,
        Passed bit NOT NULL,
        Notes nvarchar(255) NULL,
        TestedBy nvarchar(50) NOT NULL,
        TestedDate datetime NOT NULL CONSTRAINT DF_ProdQcResult_TestedDate DEFAULT (GETDATE()));
    CREATE INDEX IX_ProdQcResult_OrderId ON dbo.ProdQcResult (OrderId);
END;

IF OBJECT_ID(N'dbo.ProdDowntime', N'U') IS NULL
BEGIN
    CREATE TABLE dbo.ProdDowntime (
        Id int IDENTITY(1,1) NOT NULL CONSTRAINT PK_ProdDowntime PRIMARY KEY,
        LineId int NOT NULL CONSTRAINT FK_ProdDowntime_Line REFERENCES dbo.ProdPlantLine (Id),
        OrderId int NULL CONSTRAINT FK_ProdDowntime_Order REFERENCES dbo.ProdOrder (Id),
        ShiftId int NULL CONSTRAINT FK_ProdDowntime_Shift REFERENCES dbo.ProdShift (Id),
        Category nvarchar(20) NOT NULL,
        Reason nvarchar(100) NULL,
        StartTime datetime NOT NULL,
        EndTime datetime NULL,
        Notes nvarchar(max) NULL,
        LoggedBy nvarchar(50) NOT NULL,
        LoggedDate datetime NOT NULL CONSTRAINT DF_ProdDowntime_LoggedDate DEFAULT (GETDATE()),
        CONSTRAINT CK_ProdDowntime_Category CHECK (Category IN
            (N'Breakdown', N'Changeover', N'Cleaning', N'NoMaterial', N'NoStaff', N'Quality', N'Planned', N'Other')),
        CONSTRAINT CK_ProdDowntime_Times CHECK (EndTime IS NULL OR EndTime >= StartTime));
    CREATE INDEX IX_ProdDowntime_Line ON dbo.ProdDowntime (LineId, StartTime);
END;

-- Added with posting: the WIP written off as variance when a batch is closed.
IF COL_LENGTH(N'dbo.ProdOrder', N'VarianceValue') IS NULL
    ALTER TABLE dbo.ProdOrder ADD VarianceValue float NOT NULL CONSTRAINT DF_ProdOrder_VarianceValue DEFAULT (0);";

        /// <summary>
        /// Can be called at every start-up: once the schema exists, a run only evaluates the
        /// existence checks and returns. Exceptions from opening the connection, taking the lock or
        /// running the batch reach the caller after any local rollback, so the caller sees either a
        /// complete schema or the error.
        /// </summary>
        public static void Ensure(string connectionString = null)
        {
            // Only null selects DbConfig.MainConnectionString; any other value, an empty one
            // included, is passed to SqlConnection unchanged. Disposing the connection at the end
            // of the using block also closes it.
            using (var conn = new SqlConnection(connectionString ?? DbConfig.MainConnectionString))
            {
                // When a TransactionScope is active, opening here enlists the connection in that
                // ambient transaction, provided the connection string leaves enlistment on, which
                // is the ADO.NET default.
                conn.Open();
                // A local transaction is started only when there is no ambient one, because
                // sp_getapplock with a Transaction owner needs an open transaction to own the
                // lock. A connection enlisted in a System.Transactions transaction can't begin its
                // own. Under an ambient transaction tx stays null, every tx?. call below does
                // nothing, and commit or rollback is left to the enclosing scope.
                var tx = Transaction.Current == null ? conn.BeginTransaction() : null;
                // The lock and the batch share one transaction, so either the whole schema change
                // lands or none of it does. SQL Server DDL is transactional, so tables created
                // before a failing statement are removed again on rollback.
                try
                {
                    // The exclusive lock is held until the owning transaction ends, not just until
                    // this command returns. A concurrent Ensure on another connection therefore
                    // waits here, for up to 30000 milliseconds, while the first one creates the
                    // tables. The lock only serializes callers that use the same resource name.
                    // A negative status (timed out, cancelled, deadlock) means no lock was granted,
                    // so the schema batch doesn't run.
                    using (var gate = new SqlCommand(
                        "DECLARE @status int; EXEC @status = sp_getapplock @Resource = N'Melvinix.ProductionSchema', @LockMode = N'Exclusive', " +
                        "@LockOwner = N'Transaction', @LockTimeout = 30000; SELECT @status", conn, tx))
                    {
                        int status = Convert.ToInt32(gate.ExecuteScalar());
                        if (status < 0)
                            throw new InvalidOperationException("The lock on the production tables was not granted (status " + status + ").");
                    }
                    // The schema is sent as a single batch, which SQL Server compiles as a whole.
                    // Deferred name resolution lets the ProdSettings INSERT refer to a table that
                    // is created earlier in the same batch. The command must carry tx, because a
                    // command without it is rejected while the connection has a pending local
                    // transaction.
                    using (var cmd = new SqlCommand(Sql, conn, tx))
                        cmd.ExecuteNonQuery();
                    // Committing makes the new tables visible to other sessions and releases the
                    // application lock at the same moment. Under an ambient transaction both
                    // happen only when the enclosing scope completes, so the lock is held for the
                    // whole of that scope.
                    tx?.Commit();
                }
                catch
                {
                    // Undoes every table, index and seed row this run created before the failure,
                    // so the next call starts over from the same state. Under an ambient
                    // transaction nothing is rolled back here, and the outcome is up to the
                    // enclosing scope.
                    tx?.Rollback();
                    // A bare throw rethrows the original exception with its stack trace, so
                    // callers see the SQL or connection error itself rather than a wrapped one.
                    // The finally block then disposes the local transaction, if there is one.
                    throw;
                }
                finally { tx?.Dispose(); }
            }
        }
    }
}
