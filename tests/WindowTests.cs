/*
 * Opens each production window on its own fresh database and drives it through its controls,
 * checking captions, enabled buttons, the dialogs it raises and what ends up stored. Each test
 * builds a TestDb in the field initializer, so the seeded line L1, recipe version 1 and settings
 * exist before the window is constructed. xUnit makes a new instance for every test, and Dispose
 * deletes that file afterwards. Private controls are reached by field name through Ui.Get. Any
 * modal window a click opens is answered in order by the lambdas given to Ui.Modal, whose returned
 * list holds each window's message.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using BravaZo.Data;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraTab;
using Xunit;

namespace BravaZo.Tests
{
    /// <summary>Each window opened on a seeded database, as the program opens it, and used through its controls.</summary>
    public class WindowTests : IDisposable
    {
        /// <summary>
        /// The initializer runs before every test body, so each test sees only the one line, recipe
        /// and settings that TestDb seeds, plus whatever it adds itself.
        /// </summary>
        private readonly TestDb _db = new TestDb();

        public void Dispose() => _db.Dispose();

        [Fact]
        public void MainWindowListsBatchesAndPlansOneFromTheRecipesTab()
        {
            _db.PlanBatch();
            using (var main = Ui.Show(new frmProductionMain()))
            {
                var count = Ui.Get<BarStaticItem>(main, "bsiCount");
                Assert.Equal("1 open batches", count.Caption);
                Assert.Equal(Environment.UserName.Trim(), Ui.Get<BarStaticItem>(main, "bsiUser").Caption);
                // Showing finished batches switches the caption from counting open batches to
                // counting all of them; the single planned batch counts in both.
                Ui.Get<BarCheckItem>(main, "bciShowFinished").PerformClick();
                Assert.Equal("1 batches", count.Caption);
                Ui.Get<XtraTabControl>(main, "tabMain").SelectedTabPage = Ui.Get<XtraTabPage>(main, "tabRecipes");
                Ui.Pump();
                Assert.Equal("1 recipes", count.Caption);

                object recipeShown = null;
                string batchWindow = null;
                // Two modal windows open in turn. The plan window's Create button closes it
                // itself, so its answer returns None and leaves its result alone. Then the batch
                // window for the new order opens and is cancelled.
                Ui.Modal(() => Ui.Get<BarButtonItem>(main, "bbiNewBatch").PerformClick(),
                    plan =>
                    {
                        recipeShown = Ui.Get<SearchLookUpEdit>(plan, "slkRecipe").EditValue;
                        Ui.Get<SimpleButton>(plan, "btnCreate").PerformClick();
                        return DialogResult.None;
                    },
                    batch =>
                    {
                        batchWindow = Ui.Get<LabelControl>(batch, "lblTitle").Text;
                        return DialogResult.Cancel;
                    });
                // The plan window opened from the Recipes tab comes with the seeded recipe already
                // chosen.
                Assert.Equal(_db.RecipeId, recipeShown);
                // The order with the highest id is the one just created, so its batch number must
                // appear in the batch window's title.
                Assert.Contains(_db.Store.GetOrders(false).OrderBy(o => o.Id).Last().BatchNumber, batchWindow);
                Assert.Equal("2 batches", count.Caption);
            }
        }

        [Fact]
        public void PlanBatchWindowEstimatesAndCreatesTheOrder()
        {
            using (var plan = Ui.Show(new frmPlanBatch(_db.RecipeId)))
            {
                Ui.Get<SpinEdit>(plan, "spnQty").Value = 20;
                Ui.Pump();
                string estimate = Ui.Get<LabelControl>(plan, "lblEstimate").Text;
                // 20 kg is twice the recipe's 10 kg output, so the stages' 1 h + 2 h = 3 h scale
                // to 6.0 hours.
                Assert.Contains("6.0 hours", estimate);
                // Formatting with n2 puts the expected total in the same number format the label
                // uses under the current culture.
                Assert.Contains("<b>Total</b> " + 367.9.ToString("n2"), estimate);
                Ui.Get<SimpleButton>(plan, "btnCreate").PerformClick();
                ProdOrder o = _db.Store.GetOrder(plan.CreatedOrderId);
                // The new order takes the recipe's default line, which is the seeded L1.
                Assert.Equal(new object[] { 20.0, _db.LineId }, new object[] { o.PlannedQty, o.LineId });
            }
        }

        [Fact]
        public void BatchWindowEnablesItsButtonsByTheRulesAndListsMissingQc()
        {
            int id = _db.PlanBatch();
            using (var batch = Ui.Show(new frmBatch(id)))
            {
                Button B(string name) => Ui.Get<SimpleButton>(batch, name);
                // A planned batch can only be released; issuing, completing and closing stay
                // disabled until then.
                Assert.True(B("btnRelease").Enabled);
                Assert.False(B("btnIssue").Enabled || B("btnComplete").Enabled || B("btnCloseBatch").Enabled);
                B("btnRelease").PerformClick();
                Assert.Equal(ProdOrderStatus.Released, _db.Store.GetOrder(id).Status);
                Assert.False(B("btnRelease").Enabled);
                Assert.True(B("btnUnrelease").Enabled && B("btnIssue").Enabled && B("btnStageStart").Enabled);

                // Stage start acts on the focused stage row, so row 0 (stage 1, Mix) is focused
                // first.
                Ui.Focus(Ui.Get<GridControl>(batch, "gridStages"), 0);
                B("btnStageStart").PerformClick();
                Assert.Equal(ProdOrderStatus.Running, _db.Store.GetOrder(id).Status);
                Assert.True(B("btnComplete").Enabled && B("btnQcRelease").Enabled);

                var messages = Ui.Modal(() => B("btnQcRelease").PerformClick(), box => DialogResult.OK);
                // Moisture asks for 2 samples per batch and none are recorded; Colour is marked
                // not required, so only Moisture is listed.
                Assert.Equal("The batch can't be released yet:\nMoisture: 0 of 2 samples passed", messages.Single());
            }
        }

        [Fact]
        public void BookTimeOnALabourLineOpensTheLabourBookingWithHoursAndRate()
        {
            int id = _db.RunningBatch();
            using (var batch = Ui.Show(new frmBatch(id)))
            {
                Ui.Get<XtraTabControl>(batch, "tabBatch").SelectedTabPage = Ui.Get<XtraTabPage>(batch, "tabLines");
                var lines = Ui.Get<GridControl>(batch, "gridLines");
                // The grid is assumed to list lines in the same order as GetOrder, so the labour
                // line's index there is its row.
                Ui.Focus(lines, _db.Store.GetOrder(id).Lines.FindIndex(l => l.LineType == ProdLineType.Labour));
                string title = null, qtyLabel = null;
                decimal hours = 0, rate = 0;
                Ui.Modal(() => Ui.Get<SimpleButton>(batch, "btnBook").PerformClick(),
                    post =>
                    {
                        title = post.Text;
                        qtyLabel = Ui.Get<LabelControl>(post, "lblQty").Text;
                        hours = Ui.Get<SpinEdit>(post, "spnQty").Value;
                        rate = Ui.Get<SpinEdit>(post, "spnRate").Value;
                        Ui.Get<SimpleButton>(post, "btnPost").PerformClick();
                        return DialogResult.None;
                    });
                // The hours are the recipe's 2 h labour doubled for the 20 kg batch, and the rate
                // is its 15 per hour; posting them gives 4 × 15 = 60 labour cost.
                Assert.Equal(new object[] { "Book labour", "Hours", 4m, 15m }, new object[] { title, qtyLabel, hours, rate });
                Assert.Equal(60, _db.Store.GetOrder(id).LabourCost);
            }
        }

        [Fact]
        public void PostWindowAsksAboutAShortageAndIssuesAnyway()
        {
            int id = _db.RunningBatch();
            ProdOrder order = _db.Store.GetOrder(id);
            var butter = order.Lines.Single(l => l.PartNumber == "BUTTER");
            using (var post = Ui.Show(new frmPost(_db.Store, order, PostMode.Issue, butter)))
            {
                // Issues default to the raw material warehouse from the settings, which TestDb
                // sets to RAW.
                Assert.Equal("RAW", Ui.Get<ComboBoxEdit>(post, "cboWarehouse").EditValue);
                Ui.Get<SpinEdit>(post, "spnQty").Value = 150;
                Ui.Get<TextEdit>(post, "txtLot").Text = "B-1";
                // Answering Yes to the shortage question lets the issue take stock below zero.
                var asked = Ui.Modal(() => Ui.Get<SimpleButton>(post, "btnPost").PerformClick(), box => DialogResult.Yes);
                Assert.Equal("Only 100 of BUTTER are in stock in RAW; 150 are being issued.\n\n"
                    + "Issue it anyway? Stock in RAW will go below 0.", asked.Single());
                // 100 in stock less the 150 issued leaves -50.
                Assert.Equal(-50, _db.Store.GetStockOnHand("BUTTER", "RAW"));
                Assert.Equal(DialogResult.OK, post.DialogResult);
            }
        }

        [Fact]
        public void RecipeWindowShowsTheRecipeAndSavesANewVersion()
        {
            using (var recipe = Ui.Show(new frmRecipe(_db.RecipeId)))
            {
                Assert.Equal("Recipe: Butter biscuits (version 1)", recipe.Text);
                Assert.StartsWith("Estimated cost per batch " + 48.95.ToString("n2"), Ui.Get<LabelControl>(recipe, "lblCost").Text);
                // Answering Yes makes version 1 inactive.
                var asked = Ui.Modal(() => Ui.Get<SimpleButton>(recipe, "btnNewVersion").PerformClick(), box => DialogResult.Yes);
                Assert.Equal("Version 2 is saved. Make version 1 inactive, so new batches use version 2?", asked.Single());
            }
            ProdRecipe active = _db.Store.GetActiveRecipeFor("BISCUIT");
            // Version 2 carries over all five lines and both QC checks of version 1.
            Assert.Equal(new object[] { 2, 5, 2 }, new object[] { active.Version, active.Lines.Count, active.QcChecks.Count });
            // Only one recipe comes back from GetRecipes(false) once version 1 is inactive.
            Assert.Single(_db.Store.GetRecipes(false));
        }

        [Fact]
        public void PlantSetupWindowChecksBeforeSaving()
        {
            using (var setup = Ui.Show(new frmPlantSetup()))
            {
                // _lines is the list behind the grid, so adding to it is the same as adding a row
                // in the window.
                var lines = Ui.Get<BindingList<PlantLine>>(setup, "_lines");
                Assert.Equal("L1", lines.Single().Code);
                // The padded lower-case code still clashes with L1, so codes must be compared
                // trimmed and without regard to case.
                lines.Add(new PlantLine { Code = " l1 ", Name = "Second oven" });
                var save = Ui.Get<SimpleButton>(setup, "btnSave");
                Assert.Equal("Each plant line needs its own code. Used more than once: L1",
                    Ui.Modal(() => save.PerformClick(), box => DialogResult.OK).Single());
                lines[1].Code = "L2";
                Ui.Get<TextEdit>(setup, "txtBatchFormat").Text = "{line}{yy}";
                // A format without {seq} is refused even after the duplicate code is resolved.
                Assert.StartsWith("The batch number format needs {seq}", Ui.Modal(() => save.PerformClick(), box => DialogResult.OK).Single());
                Ui.Get<TextEdit>(setup, "txtBatchFormat").Text = "{line}-{seq}";
                Assert.Equal("The plant setup is saved.", Ui.Modal(() => save.PerformClick(), box => DialogResult.OK).Single());
            }
            // The two refused saves store nothing; only the third save writes both lines and the
            // new format.
            Assert.Equal(new[] { "L1", "L2" }, _db.Store.GetPlantLines(false).Select(l => l.Code));
            Assert.Equal("{line}-{seq}", _db.Store.GetSettings().BatchFormat);
        }
    }
}
