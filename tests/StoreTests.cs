/*
 * Integration tests run ProductionStore against a live SQL Server database. Each test plans or
 * runs a batch through the TestDb helper, then reads back stock, costs, statuses and messages
 * through the store's own calls. xUnit makes a new instance for every test, so each test gets its
 * own TestDb and disposes it afterwards, and no state leaks between tests. A few checks bypass the
 * store and read the tables directly through Suite, to see effects the store calls don't expose.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using BravaZo.Data;
using Xunit;

namespace BravaZo.Tests
{
    /// <summary>The store calls behind each window's actions, on a fresh database with the sample inventory.</summary>
    public class StoreTests : IDisposable
    {
        /// <summary>
        /// Created per test instance and torn down in Dispose, so every test starts from the same
        /// seeded data.
        /// </summary>
        private readonly TestDb _db = new TestDb();

        public void Dispose() => _db.Dispose();
        private ProductionStore Store => _db.Store;
        private const string User = TestDb.User;

        [Fact]
        public void StartSetsUpTheTablesOnceAndListsOpenBatches()
        {
            // Running the setup again must not duplicate seed data: the single plant line is still
            // the only one.
            ProductionSchema.Ensure(null);
            Assert.Single(Store.GetPlantLines(true));
            Assert.Empty(Store.GetOrders(false));
            _db.PlanBatch();
            Assert.Single(Store.GetOrders(false));
        }

        [Fact]
        public void ShowFinishedAddsClosedBatchesAndInactiveRecipesAndLines()
        {
            int id = _db.PlanBatch();
            Store.ChangeStatus(id, ProdOrderStatus.Cancelled, User);
            Assert.Empty(Store.GetOrders(false));
            // GetOrders(true) widens the list to finished batches, which is the only way to see
            // the cancelled one.
            Assert.Equal(ProdOrderStatus.Cancelled, Store.GetOrders(true).Single().Status);

            Store.SetRecipeActive(_db.RecipeId, false, User);
            Assert.Empty(Store.GetRecipes(false));
            Assert.Single(Store.GetRecipes(true));

            // Deactivation goes through an ordinary save of the edited line, not through a
            // dedicated call.
            var line = Store.GetPlantLines(false).Single();
            line.Active = false;
            Store.SavePlantLine(line);
            Assert.Empty(Store.GetPlantLines(false));
            Assert.Single(Store.GetPlantLines(true));
        }

        [Fact]
        public void PlantSetupSavesLinesShiftsAndSettings()
        {
            // A shift crossing midnight is accepted.
            int shift = Store.SaveShift(new ProdShift { Name = "Night", StartTime = new TimeSpan(22, 0, 0), EndTime = new TimeSpan(6, 0, 0) });
            Store.SaveShift(new ProdShift { Name = "Early", StartTime = new TimeSpan(6, 0, 0), EndTime = new TimeSpan(14, 0, 0) });
            Assert.Equal(new[] { "Early", "Night" }, Store.GetShifts(false).Select(s => s.Name));
            // Its length wraps past midnight: 22:00 to 06:00 gives 8 hours.
            Assert.Equal(8, Store.GetShifts(false).Single(s => s.Id == shift).Hours);
            // Equal start and end times make a zero-length shift, which is refused.
            Assert.Throws<ArgumentException>(() => Store.SaveShift(new ProdShift { Name = "None", StartTime = TimeSpan.Zero, EndTime = TimeSpan.Zero }));
            Assert.Equal("The line code can be at most 10 characters.",
                Assert.Throws<ArgumentException>(() => Store.SavePlantLine(new PlantLine { Code = "LINE-TOO-LONG", Name = "x" })).Message);

            var s1 = Store.GetSettings();
            // The seeded settings values, compared as one array so a single failure shows them
            // all.
            Assert.Equal(new object[] { "PB", "MAIN", "RAW", 12.0, true },
                new object[] { s1.OrderPrefix, s1.DefaultWarehouse, s1.RawMaterialWarehouse, s1.DefaultLabourRate, s1.RequireQcRelease });
            // A blank batch format is refused on save, even though BatchNumbers.Build itself falls
            // back to a default for it.
            s1.BatchFormat = " ";
            Assert.Throws<ArgumentException>(() => Store.SaveSettings(s1));
        }

        [Fact]
        public void RecipesSaveTheirLinesAndRefuseADuplicateVersion()
        {
            ProdRecipe r = Store.GetRecipe(_db.RecipeId);
            // The stored recipe comes back with its stages, lines and QC checks, so their counts
            // prove the child rows were saved.
            Assert.Equal(new object[] { "Butter biscuits", 10.0, 30, _db.LineId, 2, 5, 2 },
                new object[] { r.Name, r.OutputQty, r.ShelfLifeDays, r.DefaultLineId, r.Stages.Count, r.Lines.Count, r.QcChecks.Count });
            // The next free version is one above the highest saved for the part.
            Assert.Equal(2, Store.NextRecipeVersion("BISCUIT"));

            // A second version 1 is refused by the database rather than by the store, with a
            // duplicate-key error: 2601 for a unique index, 2627 for a unique constraint.
            var ex = Assert.Throws<SqlException>(() => Store.SaveRecipe(_db.Recipe(1), User));
            Assert.Contains(ex.Number, new[] { 2601, 2627 });

            // With version 1 made inactive, the active-recipe lookup has to move on to the new
            // version 2.
            int v2 = Store.SaveRecipe(_db.Recipe(2), User);
            Store.SetRecipeActive(_db.RecipeId, false, User);
            Assert.Equal(v2, Store.GetActiveRecipeFor("BISCUIT").Id);
        }

        [Fact]
        public void PlanningABatchScalesTheRecipe()
        {
            int first = _db.PlanBatch();
            int second = _db.PlanBatch();
            ProdOrder o = Store.GetOrder(second);
            // Order numbers are the settings prefix plus a six-digit counter, counted per
            // database.
            Assert.Equal("PB000001", Store.GetOrder(first).OrderNumber);
            Assert.Equal("PB000002", o.OrderNumber);
            // Batch numbers use the seeded line code, the two-digit year and the day of year, and
            // here the second batch's sequence 02.
            string day = DateTime.Today.ToString("yy") + DateTime.Today.DayOfYear.ToString("000");
            Assert.Equal("L1" + day + "-02", o.BatchNumber);
            Assert.Equal(new object[] { "Butter biscuits (kg)", ProdOrderStatus.Planned, "MAIN", 1 },
                new object[] { o.Description, o.Status, o.Warehouse, o.CurrentStageNo });
            Assert.Equal(DateTime.Today.AddDays(30), o.ExpiryDate);
            Assert.Equal(DateTime.Today.AddHours(8 + 6), o.PlannedEnd);
            // Stage hours, line lines and materials are scaled to the batch; the line-time lines
            // are 45 per stage hour.
            Assert.Equal(new[] { 2.0, 4.0 }, o.Stages.Select(s => s.StdHours));
            var flour = o.Lines.Single(l => l.PartNumber == "FLOUR");
            // Flour's unit cost is taken from the item's cost in inventory, 0.85.
            Assert.Equal(new[] { 12, 0.85 }, new[] { flour.PlannedQty, flour.UnitCost });
            Assert.Equal(15, _db.Line(second, ProdLineType.Labour).UnitCost);
            var lineTime = o.Lines.Where(l => l.Description == "Line time: Oven line").ToList();
            Assert.Equal(new[] { 2.0 * 45, 4.0 * 45 }, lineTime.Select(l => l.PlannedValue));
            // The standard unit cost is the listed planned values divided by 20 and compared to
            // six places.
            Assert.Equal(Math.Round((10.2 + 27.6 + 0.6 + 60 - 0.5 + 270) / 20, 6), Store.GetStandardUnitCost(second), 6);
            // A zero quantity is refused before anything is written.
            Assert.Throws<ArgumentException>(() => Store.CreateBatch(new NewBatch { RecipeId = _db.RecipeId, Qty = 0 }, User));
        }

        [Fact]
        public void BatchStatusFollowsTheRules()
        {
            int id = _db.PlanBatch();
            Store.ChangeStatus(id, ProdOrderStatus.Released, User);
            // A released batch may go back to Planned.
            Store.ChangeStatus(id, ProdOrderStatus.Planned, User);
            Assert.Equal("A planned batch can't be closed.",
                Assert.Throws<InvalidOperationException>(() => Store.ChangeStatus(id, ProdOrderStatus.Closed, User)).Message);
            Store.ChangeStatus(id, ProdOrderStatus.Released, User);
            Store.StartStage(id, 1, User);
            Store.ChangeStatus(id, ProdOrderStatus.OnHold, User);
            // A batch on hold can't start stages, even though it was already running.
            Assert.Throws<InvalidOperationException>(() => Store.StartStage(id, 2, User));
            Store.ChangeStatus(id, ProdOrderStatus.Running, User);
            Assert.Equal("Book the batch's output before completing it.",
                Assert.Throws<InvalidOperationException>(() => Store.ChangeStatus(id, ProdOrderStatus.Completed, User)).Message);
            // Output with only rejects still counts as booked output, which is all completion asks
            // for.
            Store.BookOutput(new ProdOutput { OrderId = id, RejectQty = 1 }, User);
            Store.ChangeStatus(id, ProdOrderStatus.Completed, User);
            Assert.Equal(ProdOrderStatus.Completed, Store.GetOrder(id).Status);
        }

        [Fact]
        public void ABatchWithPostingsCantBeCancelled()
        {
            int id = _db.RunningBatch();
            _db.Issue(id, "FLOUR", 1);
            // Once anything has been issued, cancelling is refused until the postings are
            // returned.
            Assert.Contains("Return them before cancelling",
                Assert.Throws<InvalidOperationException>(() => Store.ChangeStatus(id, ProdOrderStatus.Cancelled, User)).Message);
        }

        [Fact]
        public void StagesStartAndFinish()
        {
            int id = _db.PlanBatch();
            Store.ChangeStatus(id, ProdOrderStatus.Released, User);
            // Starting the first stage also moves a Released batch to Running.
            Store.StartStage(id, 1, User);
            Assert.Equal(ProdOrderStatus.Running, Store.GetOrder(id).Status);
            Assert.Equal("Stage 1 has already been started.",
                Assert.Throws<InvalidOperationException>(() => Store.StartStage(id, 1, User)).Message);
            // With no hours given, finishing records the elapsed time, near zero here, and moves
            // the current stage on to 2.
            Store.FinishStage(id, 1, null, User);
            ProdOrder o = Store.GetOrder(id);
            Assert.Equal("Done", o.Stages[0].Status);
            Assert.InRange(o.Stages[0].ActualHours, 0, 0.01);
            Assert.Equal(2, o.CurrentStageNo);
            Assert.Equal("Stage 2 isn't started.", Assert.Throws<InvalidOperationException>(() => Store.FinishStage(id, 2, 1, User)).Message);
        }

        [Fact]
        public void IssuingLowersStockAndWritesAnAdjustment()
        {
            int id = _db.RunningBatch();
            ProdPostResult r = _db.Issue(id, "FLOUR", 10);
            // 10 kg of flour at 0.85 gives a posting value of 8.5, which also becomes the batch's
            // material cost.
            Assert.Equal(8.5, r.Value, 6);
            Assert.Equal(490, Store.GetStockOnHand("FLOUR", "RAW"));
            // Checked directly in the suite's tables: the item's Inventory row reads 540 on hand,
            // and there is exactly one StockAdjustment row taking the RAW stock from 500 to 490.
            Assert.Equal(new[] { 540.0, 1 }, Suite("SELECT OnHandQty, (SELECT COUNT(*) FROM dbo.StockAdjustment "
                + "WHERE PartNumber = N'FLOUR' AND QtyBefore = 500 AND QtyAfter = 490) FROM dbo.Inventory WHERE PartNumber = N'FLOUR'"));
            Assert.Equal(8.5, Store.GetOrder(id).MaterialCost, 6);
            // A lot-tracked item needs a non-blank lot number, and blank spaces count as missing.
            Assert.Equal("This material is lot tracked: enter the supplier's lot number.",
                Assert.Throws<ArgumentException>(() => _db.Issue(id, "BUTTER", 1, lot: " ")).Message);
        }

        [Fact]
        public void AShortageIsRefusedUntilIssuedAnyway()
        {
            int id = _db.RunningBatch();
            // Issuing more than is on hand throws before anything is written: no transactions, and
            // stock unchanged at 100.
            var ex = Assert.Throws<ProdStockShortageException>(() => _db.Issue(id, "BUTTER", 150));
            Assert.Equal("Only 100 of BUTTER are in stock in RAW; 150 are being issued.", ex.Message);
            Assert.Equal("RAW", ex.Warehouse);
            Assert.Empty(Store.GetTransactions(id));
            Assert.Equal(100, Store.GetStockOnHand("BUTTER", "RAW"));

            // The override lets the same issue through and drives stock negative, 100 − 150 = −50.
            _db.Issue(id, "BUTTER", 150, allowNegative: true);
            Assert.Equal(-50, Store.GetStockOnHand("BUTTER", "RAW"));
        }

        [Fact]
        public void ReturnsGoBackAtTheIssueCostAndNoMoreThanIssued()
        {
            int id = _db.RunningBatch();
            _db.Issue(id, "FLOUR", 10);
            var line = _db.Line(id, ProdLineType.Material);
            // The return is checked against the 10 issued to this line, not against stock on hand.
            var back = new ProdPosting { OrderId = id, OrderLineId = line.Id, TransType = "Return", Qty = 12, LotNumber = "LOT1" };
            Assert.Equal("Only 10 of FLOUR has been issued to this batch, so no more than that can be returned.",
                Assert.Throws<InvalidOperationException>(() => Store.Post(back, User)).Message);
            back.Qty = 4;
            // Returns are valued at the issue cost: 4 × 0.85 = 3.4, negative because it comes back
            // out of the batch.
            Assert.Equal(-3.4, Store.Post(back, User).Value, 6);
            Assert.Equal(494, Store.GetStockOnHand("FLOUR", "RAW"));
            Assert.Equal(6, _db.Line(id, ProdLineType.Material).ActualQty);
        }

        [Fact]
        public void TimeCostByProductAndUnplannedBookings()
        {
            int id = _db.RunningBatch();
            var labour = _db.Line(id, ProdLineType.Labour);
            // Labour at the line's planned rate: 3 hours × 15 = 45. An explicit UnitCost overrides
            // it: 3 × 20 = 60.
            Assert.Equal(45, Store.Post(new ProdPosting { OrderId = id, OrderLineId = labour.Id, TransType = "Labour", Qty = 3 }, User).Value);
            Assert.Equal(60, Store.Post(new ProdPosting { OrderId = id, OrderLineId = labour.Id, TransType = "Labour", Qty = 3, UnitCost = 20 }, User).Value);
            // A negative booking of 7 hours is refused.
            Assert.Throws<InvalidOperationException>(() =>
                Store.Post(new ProdPosting { OrderId = id, OrderLineId = labour.Id, TransType = "Labour", Qty = -7 }, User));

            var crumbs = _db.Line(id, ProdLineType.ByProduct);
            // A by-product posting puts stock into MAIN, not into the raw-material warehouse.
            Store.Post(new ProdPosting { OrderId = id, OrderLineId = crumbs.Id, TransType = "ByProduct", Qty = 2 }, User);
            Assert.Equal(2, Store.GetStockOnHand("CRUMBS", "MAIN"));

            // Postings with no OrderLineId add unplanned lines, described from the item or the
            // given text and sorted last with 9999.
            Store.Post(new ProdPosting { OrderId = id, TransType = "Issue", LineType = ProdLineType.Material, PartNumber = "SUGAR", Qty = 5 }, User);
            Store.Post(new ProdPosting { OrderId = id, TransType = "Issue", LineType = ProdLineType.Material, PartNumber = "WATER", Qty = 50 }, User);
            Store.Post(new ProdPosting { OrderId = id, TransType = "Overhead", LineType = ProdLineType.Overhead, Description = "Gas", Qty = 1, UnitCost = 7 }, User);
            ProdOrder o = Store.GetOrder(id);
            Assert.Equal(new[] { "Unplanned: Caster sugar (kg)", "Unplanned: Process water (l)", "Unplanned: Gas" },
                o.Lines.Where(l => l.SortOrder == 9999).Select(l => l.Description));
            Assert.Equal(195, Store.GetStockOnHand("SUGAR", "RAW"));
            // Water is issued but its stock on hand still reads 0.
            Assert.Equal(0, Store.GetStockOnHand("WATER", "RAW"));
            // Labour is the two bookings, 45 + 60 = 105; overhead is the single gas posting;
            // material comes only from the two unplanned issues.
            Assert.Equal(new[] { 105.0, 7.0, 1.0, 6.5 }, new[] { o.LabourCost, o.OverheadCost, o.ByProductCredit, o.MaterialCost });
        }

        [Fact]
        public void OutputIsValuedAtThePlannedUnitCostAndHeldForQc()
        {
            int id = _db.RunningBatch();
            double unitCost = Store.GetStandardUnitCost(id);
            // With QC release required, good output is held back rather than stocked, and rejects
            // are only counted.
            ProdPostResult r = Store.BookOutput(new ProdOutput { OrderId = id, GoodQty = 18, RejectQty = 2 }, User);
            Assert.True(r.HeldForQc);
            // The value is 18 good units at the standard unit cost, rounded to four places;
            // rejects add nothing.
            Assert.Equal(Math.Round(18 * unitCost, 4), r.Value);
            Assert.Equal(18, Store.GetHeldQty(id));
            Assert.Equal(0, Store.GetStockOnHand("BISCUIT", "MAIN"));
            Assert.Equal(new[] { 18.0, 2.0 }, new[] { Store.GetOrder(id).GoodQty, Store.GetOrder(id).RejectQty });

            var s = Store.GetSettings();
            // With QC release switched off, the next good unit goes straight into stock, and its
            // received cost is set to the standard unit cost.
            s.RequireQcRelease = false;
            Store.SaveSettings(s);
            Assert.False(Store.BookOutput(new ProdOutput { OrderId = id, GoodQty = 1 }, User).HeldForQc);
            Assert.Equal(1, Store.GetStockOnHand("BISCUIT", "MAIN"));
            Assert.Equal(unitCost, Suite("SELECT LastReceivedCost FROM dbo.Inventory WHERE PartNumber = N'BISCUIT'")[0], 6);
        }

        [Fact]
        public void QcReleaseNeedsTheRequiredChecksAndPutsHeldUnitsIntoStock()
        {
            int id = _db.RunningBatch();
            Store.BookOutput(new ProdOutput { OrderId = id, GoodQty = 20 }, User);
            var moisture = Store.GetRecipe(_db.RecipeId).QcChecks.Single(c => c.Name == "Moisture");
            // Only sample 1 of the two required Moisture samples has passed, so release is
            // refused.
            Store.AddQcResult(new ProdQcResult { OrderId = id, CheckId = moisture.Id, Name = "Moisture", SampleNo = 1, Value = 3, Passed = true }, User);
            // Shortfalls are listed one per line under a heading sentence.
            Assert.Equal("The batch can't be released yet:\nMoisture: 1 of 2 samples passed",
                Assert.Throws<InvalidOperationException>(() => Store.SetQcStatus(id, ProdQcStatus.Released, User)).Message);

            Store.AddQcResult(new ProdQcResult { OrderId = id, CheckId = moisture.Id, Name = "Moisture", SampleNo = 2, Value = 4, Passed = true }, User);
            // Release moves all 20 held units into MAIN stock and clears the held quantity.
            Store.SetQcStatus(id, ProdQcStatus.Released, User);
            Assert.Equal(20, Store.GetStockOnHand("BISCUIT", "MAIN"));
            Assert.Equal(0, Store.GetHeldQty(id));
            Assert.Equal(ProdQcStatus.Released, Store.GetOrder(id).QcStatus);
        }

        [Fact]
        public void QcRejectTurnsHeldUnitsIntoRejects()
        {
            int id = _db.RunningBatch();
            Store.BookOutput(new ProdOutput { OrderId = id, GoodQty = 20 }, User);
            // Quarantine keeps the units held.
            Store.SetQcStatus(id, ProdQcStatus.Quarantine, User);
            Assert.Equal(20, Store.GetHeldQty(id));
            // Rejection turns the held good quantity into rejects, and further output on the batch
            // is then refused.
            Store.SetQcStatus(id, ProdQcStatus.Rejected, User);
            ProdOrder o = Store.GetOrder(id);
            Assert.Equal(new[] { 0.0, 20.0, 0.0 }, new[] { o.GoodQty, o.RejectQty, Store.GetHeldQty(id) });
            Assert.Throws<InvalidOperationException>(() => Store.BookOutput(new ProdOutput { OrderId = id, GoodQty = 1 }, User));
        }

        [Fact]
        public void ClosingBooksTheVariance()
        {
            var s = Store.GetSettings();
            // QC release is switched off before the batch is made, so the one good unit goes
            // straight to stock.
            s.RequireQcRelease = false;
            Store.SaveSettings(s);
            int id = _db.RunningBatch();
            _db.Issue(id, "FLOUR", 20);
            Store.BookOutput(new ProdOutput { OrderId = id, GoodQty = 1 }, User);
            Store.ChangeStatus(id, ProdOrderStatus.Completed, User);
            double unitCost = Store.GetStandardUnitCost(id);
            // The flour costs 20 × 0.85 = 17, and one unit leaves at standard cost (about 18.4
            // from the planning test's formula). The variance is therefore negative, WIP ends at
            // zero, and the posting is noted as cost less than planned.
            double variance = Store.CloseBatch(id, User);
            Assert.Equal(Math.Round(17 - unitCost, 4), variance, 4);
            ProdOrder o = Store.GetOrder(id);
            Assert.Equal(ProdOrderStatus.Closed, o.Status);
            Assert.Equal(0, o.WipValue, 4);
            Assert.Equal("Cost less than planned", Store.GetTransactions(id).Single(t => t.TransType == "Variance").Notes);
        }

        [Fact]
        public void DowntimeIsLoggedAndEnded()
        {
            int id = _db.PlanBatch();
            DateTime start = DateTime.Today.AddHours(9);
            Assert.Equal("Choose why the line stopped.", Assert.Throws<ArgumentException>(() =>
                Store.LogDowntime(new ProdDowntime { LineId = _db.LineId, Category = "", StartTime = start }, User)).Message);
            int stop = Store.LogDowntime(new ProdDowntime { LineId = _db.LineId, OrderId = id, Category = "Breakdown", StartTime = start }, User);
            // A stop can be ended only once, so a second end time is refused.
            Store.EndDowntime(stop, start.AddMinutes(25));
            Assert.Throws<InvalidOperationException>(() => Store.EndDowntime(stop, start.AddMinutes(30)));
            Assert.Equal(25, Store.GetOrderDowntime(id).Single().Minutes, 3);
            // Stops are found when they overlap the window: 9:10 to 10:00 overlaps the 9:00 to
            // 9:25 stop, and 10:00 to 11:00 doesn't.
            Assert.Single(Store.GetDowntime(_db.LineId, start.AddMinutes(10), start.AddHours(1)));
            Assert.Empty(Store.GetDowntime(_db.LineId, start.AddHours(1), start.AddHours(2)));
        }

        [Fact]
        public void FindsBatchesAndTracesLots()
        {
            int id = _db.RunningBatch();
            _db.Issue(id, "BUTTER", 2, lot: "B-77");
            string batch = Store.GetOrder(id).BatchNumber;
            // The batch number lookup ignores the leading space.
            Assert.Equal(id, Store.FindByBatchNumber(" " + batch).Single().Id);
            Assert.Equal(id, Store.GetIssuesOfLot("BUTTER", "B-77").Single().OrderId);
            Assert.Empty(Store.GetIssuesOfLot("BUTTER", "B-78"));
            Assert.Equal(_db.RecipeId, Store.GetActiveRecipeFor("BISCUIT").Id);
            // FLOUR is only used by the recipe and isn't made by one, so it has no active recipe.
            Assert.Null(Store.GetActiveRecipeFor("FLOUR"));
            Assert.Contains("RAW", Store.GetWarehouses());
            Assert.Contains(Store.GetItems(), i => i.PartNumber == "FLOUR" && i.Cost == 0.85);
        }

        /// <summary>One row of a query on the suite's tables.</summary>
        private static double[] Suite(string sql)
        {
            using (var cn = new SqlConnection(MelvinixDataLib.DbConfig.MainConnectionString))
            using (var cmd = new SqlCommand(sql, cn))
            {
                cn.Open();
                using (var r = cmd.ExecuteReader())
                {
                    r.Read();
                    return Enumerable.Range(0, r.FieldCount).Select(i => Convert.ToDouble(r.GetValue(i))).ToArray();
                }
            }
        }
    }
}
