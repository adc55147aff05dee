/*
 * Drives a batch-planning dialog from load through estimate to order creation. Load fills the
 * recipe, line and warehouse pickers, caches item costs and settings, and suggests a start time.
 * Each change to the recipe, quantity, line or start recomputes a cost and run-time estimate.
 * Choosing a recipe first resets the quantity and line to that recipe's defaults. The `_loading`
 * flag stops the handlers from running while code fills editors, so callers must run
 * `RecipeChanged` and `UpdateEstimate` themselves afterwards. Create sends the entries to the
 * store and closes with OK and the new order id.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using BravaZo.Data;

namespace BravaZo
{
    /// <summary>
    /// Plans a batch: a recipe, the quantity to make, the line and warehouse, and an estimate
    /// of what it will cost.
    /// </summary>
    public partial class frmPlanBatch : XtraForm
    {
        private readonly ProductionStore _store = new ProductionStore();
        /// <summary>
        /// Recipe to preselect on load, or null to start with none chosen.
        /// </summary>
        private readonly int? _startRecipeId;
        /// <summary>
        /// Recipes already read, keyed by id and filled lazily by `CurrentRecipe`; only non-null
        /// results are kept, so an unknown id is read again on every call.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<int, ProdRecipe> _recipes =
            new System.Collections.Generic.Dictionary<int, ProdRecipe>();

        /// <summary>
        /// Cost per part number, matched case-insensitively; when several items share a part
        /// number, the first one's cost wins.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, double> _costs =
            new System.Collections.Generic.Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Plant lines shown in the line picker, also used to price stage hours by line.
        /// </summary>
        private System.Collections.Generic.List<PlantLine> _lines = new System.Collections.Generic.List<PlantLine>();
        private ProdSettings _settings = new ProdSettings();
        /// <summary>
        /// Recipe whose defaults were last applied, so picking the same recipe again keeps the
        /// planner's quantity and line.
        /// </summary>
        private int? _shownRecipeId;
        /// <summary>
        /// True while code sets editor values, so `estimate_Changed` ignores the change events this
        /// raises.
        /// </summary>
        private bool _loading;

        /// <summary>The new batch's order number, when one was planned. 0 when cancelled.</summary>
        public int CreatedOrderId { get; private set; }

        /// <summary>The order this batch is planned under. None for a standalone batch.</summary>
        public int? ParentOrderId { get; set; }

        public frmPlanBatch(int? recipeId = null)
        {
            InitializeComponent();
            _startRecipeId = recipeId;
        }

        private void frmPlanBatch_Load(object sender, EventArgs e)
        {
            // Setting the recipe below fires `EditValueChanged`; the flag defers that work to the
            // explicit calls after the try block.
            _loading = true;
            try
            {
                ProductionSchema.Ensure(null);

                slkRecipe.Properties.DataSource = _store.GetRecipes(false);

                _lines = _store.GetPlantLines(false);
                lkLine.Properties.DataSource = _lines;

                cboWarehouse.Properties.Items.AddRange(_store.GetWarehouses().Cast<object>().ToArray());

                // Current cost per part number, so the estimate can cost stock-item lines.
                _costs = _store.GetItems()
                    .GroupBy(i => i.PartNumber, StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(g => g.Key, g => g.First().Cost, StringComparer.OrdinalIgnoreCase);

                _settings = _store.GetSettings();

                // Next whole hour today; at 14:25 this gives 15:00, and at 23:10 it rolls over to
                // 00:00 the next day.
                dtStart.EditValue = DateTime.Now.Date.AddHours(DateTime.Now.Hour + 1);

                if (_startRecipeId.HasValue)
                    slkRecipe.EditValue = _startRecipeId.Value;
            }
            catch (Exception ex)
            {
                ProductionUi.Error(this, "The batch planner could not be loaded.", ex);
                Close();
                // The finally block still clears `_loading` before this return.
                return;
            }
            finally
            {
                _loading = false;
            }

            // Applies the preselected recipe's defaults, which were skipped while `_loading` was
            // set.
            RecipeChanged();
            UpdateEstimate();
        }

        private void estimate_Changed(object sender, EventArgs e)
        {
            if (_loading) return;
            // Only a recipe change resets the quantity and line; other edits just refresh the
            // estimate.
            if (sender == slkRecipe) RecipeChanged();
            UpdateEstimate();
        }

        private ProdRecipe CurrentRecipe()
        {
            // An empty picker, or any value that is not an int, means no recipe.
            if (!(slkRecipe.EditValue is int id)) return null;
            if (!_recipes.TryGetValue(id, out var recipe))
            {
                recipe = _store.GetRecipe(id);
                if (recipe != null) _recipes[id] = recipe;
            }
            return recipe;
        }

        /// <summary>Suggest the recipe's standard quantity and line, once per recipe choice.</summary>
        private void RecipeChanged()
        {
            ProdRecipe recipe;
            try { recipe = CurrentRecipe(); }
            catch (Exception ex)
            {
                ProductionUi.Error(this, "The recipe could not be read.", ex);
                return;
            }

            // A null result or an unchanged recipe leaves the planner's current entries alone.
            if (recipe == null || recipe.Id == _shownRecipeId) return;
            _shownRecipeId = recipe.Id;

            // Stops these three assignments from each triggering an estimate; the caller updates
            // it once afterwards.
            _loading = true;
            try
            {
                spnQty.Value = (decimal)recipe.OutputQty;
                lkLine.EditValue = recipe.DefaultLineId;
                lblUnit.Text = recipe.OutputUnit ?? "";
            }
            finally
            {
                _loading = false;
            }
        }

        private void UpdateEstimate()
        {
            ProdRecipe recipe = null;
            // A failed read leaves the recipe null, so the estimate shows the prompt instead of an
            // error.
            try { recipe = CurrentRecipe(); } catch { }

            var qty = (double)spnQty.Value;
            if (recipe == null || qty <= 0)
            {
                lblEstimate.Text = "Choose a recipe and the quantity to make.";
                return;
            }

            // Scale the whole recipe to the quantity being made.
            var factor = qty / recipe.OutputQty;

            // Null when no line is picked or the id is not in `_lines`.
            var line = lkLine.EditValue is int lineId
                ? _lines.FirstOrDefault(l => l.Id == lineId)
                : null;

            // Where all the hours go: the recipe's own stage times first, and only when the
            // recipe has none, the line's rated output.
            var stageHours = recipe.Stages.Sum(s => s.StdHours) * factor;
            // The fallback only feeds run time, not cost; for example 500 units on a line rated at
            // 250 per hour gives 2 hours.
            if (stageHours <= 0 && line != null && line.RatedUnitsPerHour > 0)
                stageHours = qty / line.RatedUnitsPerHour;

            double materials = 0, packaging = 0, labour = 0, overhead = 0;
            foreach (var item in recipe.Lines)
            {
                var needed = item.QtyFor(qty, recipe.OutputQty);
                // Cost precedence: the line's own unit cost, then the item cost for stock-item
                // lines (0 when the part number is null or unknown), then the default labour rate
                // for labour lines, and otherwise 0.
                var cost = item.UnitCost ?? (ProdLineType.IsStockItem(item.LineType)
                    ? (item.PartNumber != null && _costs.TryGetValue(item.PartNumber, out var c) ? c : 0)
                    : item.LineType == "Labour" ? _settings.DefaultLabourRate : 0);

                var value = needed * cost;
                switch (item.LineType)
                {
                    case "Material":   materials += value; break;
                    case "Packaging":  packaging += value; break;
                    case "Labour":     labour += value; break;
                    case "Overhead":   overhead += value; break;
                    // By-product value is a credit, so it lowers overheads; other line types are
                    // not counted.
                    case "ByProduct":  overhead -= value; break;
                }
            }

            // Each stage may run on a different line at its own rate; the rest run on this one.
            foreach (var stage in recipe.Stages)
            {
                // A stage with a line id that is not in `_lines` gets null here and adds no line
                // time.
                var stageLine = stage.LineId.HasValue
                    ? _lines.FirstOrDefault(l => l.Id == stage.LineId.Value) : line;
                if (stageLine != null) overhead += stage.StdHours * factor * stageLine.CostPerHour;
            }

            var total = materials + packaging + labour + overhead;
            // Expected yield is a percentage; 1000 units at 95 gives 950 good units.
            var good = qty * recipe.ExpectedYieldPct / 100d;

            // The end time and expiry both count from the planned start.
            var plannedStart = dtStart.EditValue as DateTime?;
            var runTime = stageHours > 0 ? stageHours.ToString("n1") + " hours"
                          + (plannedStart.HasValue ? ", ends about " + plannedStart.Value.AddHours(stageHours).ToString("g") : "")
                          : "no standard hours set";
            // Expiry counts from the start date, or today when no start is set; a null result is
            // shown as doesn't expire.
            var expiry = BatchNumbers.Expiry(plannedStart?.Date ?? DateTime.Today, recipe.ShelfLifeDays);

            lblEstimate.Text =
                "<b>Run time:</b> " + runTime
                + "<br><b>Expiry:</b> " + (expiry.HasValue ? expiry.Value.ToString("d") : "doesn't expire")
                + "    <b>Expected good units:</b> " + good.ToString("#,##0") + " (" + recipe.ExpectedYieldPct.ToString("n1") + "% yield)"
                + "<br><b>Estimated cost:</b> materials " + materials.ToString("n2")
                + ", packaging " + packaging.ToString("n2")
                + ", labour " + labour.ToString("n2")
                + ", overheads and line time " + overhead.ToString("n2")
                + "<br><b>Total</b> " + total.ToString("n2")
                + (good > 0 ? ", <b>per good unit</b> " + (total / good).ToString("n4") : "");
        }

        private void btnCreate_Click(object sender, EventArgs e)
        {
            // The same checks `UpdateEstimate` uses, repeated because Create can be clicked at any
            // time.
            if (!(slkRecipe.EditValue is int recipeId))
            {
                ProductionUi.Warn(this, "Choose the recipe to make.");
                return;
            }

            if (spnQty.Value <= 0)
            {
                ProductionUi.Warn(this, "Enter the quantity to make.");
                return;
            }

            try
            {
                // The store returns the new order id; an empty line picker passes a null `LineId`.
                CreatedOrderId = _store.CreateBatch(new NewBatch
                {
                    RecipeId      = recipeId,
                    Qty           = (double)spnQty.Value,
                    LineId        = lkLine.EditValue as int?,
                    Warehouse     = cboWarehouse.Text,
                    PlannedStart  = dtStart.EditValue as DateTime?,
                    DueDate       = dtDue.EditValue as DateTime?,
                    CustomerNumber = txtCustomer.Text,
                    Reference     = txtReference.Text,
                    ParentOrderId = ParentOrderId
                }, ProductionUi.CurrentUser);
                // Tells the caller to read `CreatedOrderId`; on any exception the form stays open
                // with its entries intact.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (ArgumentException ex) { ProductionUi.Warn(this, ex.Message); }
            catch (InvalidOperationException ex) { ProductionUi.Warn(this, ex.Message); }
            catch (Exception ex) { ProductionUi.Error(this, "The batch could not be planned.", ex); }
        }

        /// <summary>
        /// Leaves `CreatedOrderId` at 0.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e) => Close();
    }
}
