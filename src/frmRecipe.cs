/*
 * Loads the item list, plant lines and labour-rate setting from the store, then shows one recipe:
 * header fields in editors, and stages, lines and checks in three grids bound to BindingLists. The
 * _loading flag mutes change handlers while the editors are filled, and the cost label is
 * recalculated whenever a line or the batch size changes. Both save buttons follow the same order:
 * EndEdits commits any pending grid edits, Collect builds a fresh ProdRecipe from the editors and
 * lists, and Save writes it and records the id it returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using BravaZo.Data;

namespace BravaZo
{
    /// <summary>
    /// A recipe: what one batch of an item is made from - the materials and packaging (per-stage),
    /// the production stages, and the checks taken on it. "Save as new version" copies the recipe
    /// to the next version number.
    /// </summary>
    public partial class frmRecipe : DevExpress.XtraEditors.XtraForm
    {
        private readonly ProductionStore _store = new ProductionStore();
        private readonly int _loadId;
        private ProdRecipe _recipe;
        /// <summary>
        /// Keyed by part number, ignoring case. It is used to fill names and descriptions and to
        /// cost stock lines that carry no unit cost of their own.
        /// </summary>
        private Dictionary<string, StockItem> _items = new Dictionary<string, StockItem>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Rate used for Labour lines whose UnitCost is null.
        /// </summary>
        private double _labourRate;
        /// <summary>
        /// Stays true while Load fills the editors, so their change handlers do not overwrite the
        /// name or version or recalculate the cost part-way through.
        /// </summary>
        private bool _loading;

        private BindingList<ProdRecipeStage> _stages;
        private BindingList<ProdRecipeLine> _lines;
        private BindingList<ProdRecipeQcCheck> _checks;

        /// <summary>
        /// Zero until the recipe is first saved. Save replaces it with the id the store returns, so
        /// after a new-version save it holds the copy's id.
        /// </summary>
        public int RecipeId { get; private set; }

        /// <summary>
        /// A recipeId of 0 opens a blank recipe; a positive id is loaded in frmRecipe_Load.
        /// </summary>
        public frmRecipe(int recipeId = 0)
        {
            InitializeComponent();
            _loadId = recipeId;
        }

        private void frmRecipe_Load(object sender, EventArgs e)
        {
            _loading = true;
            try
            {
                ProductionSchema.Ensure();
                var items = _store.GetItems();
                // Grouping first means part numbers that differ only in case cannot make
                // ToDictionary throw; the first item of each group wins.
                _items = items.GroupBy(i => i.PartNumber, StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
                slkItem.Properties.DataSource = items;
                riItem.DataSource = items;

                var lines = _store.GetPlantLines(false);
                lkLine.Properties.DataSource = lines;
                riStageLine.DataSource = lines;

                _labourRate = _store.GetSettings().DefaultLabourRate;
                _recipe = _loadId > 0 ? _store.GetRecipe(_loadId) : null;
                // An id that loads nothing is thrown into the catch below, which shows the error
                // and closes the form.
                if (_loadId > 0 && _recipe == null)
                    throw new InvalidOperationException("That recipe no longer exists.");
                // A new recipe starts with a batch of 1000.
                _recipe = _recipe ?? new ProdRecipe { OutputQty = 1000 };
                ShowRecipe(_recipe);
            }
            catch (Exception ex)
            {
                ProductionUi.Error(this, "The recipe could not be loaded.", ex);
                Close();
            }
            finally
            {
                _loading = false;
            }
            // Runs after _loading is cleared. If loading failed before ShowRecipe, _lines is null
            // and UpdateCost returns without doing anything.
            UpdateCost();
        }

        private void ShowRecipe(ProdRecipe r)
        {
            RecipeId = r.Id;
            Text = r.Id == 0 ? "New recipe" : "Recipe: " + r.Name + " (version " + r.Version + ")";
            slkItem.EditValue = r.PartNumber;
            txtName.Text = r.Name;
            spnVersion.Value = r.Version;
            spnBatchSize.Value = (decimal)r.OutputQty;
            txtUnit.Text = r.OutputUnit;
            spnYield.Value = (decimal)r.ExpectedYieldPct;
            // A null shelf life leaves the editor empty, which the designer allows through
            // AllowNullInput.
            spnShelf.EditValue = r.ShelfLifeDays.HasValue ? (object)(decimal)r.ShelfLifeDays.Value : null;
            chkActive.Checked = r.Active;
            lkLine.EditValue = r.DefaultLineId;
            memoNotes.Text = r.Notes;

            // The lists are new, but the row objects are the recipe's own, so cell edits change
            // those objects while added or removed rows touch only these lists.
            _stages = new BindingList<ProdRecipeStage>(r.Stages.ToList());
            // New stages are numbered in steps of 10 above the highest stage number: with stages
            // 10 and 20, a new row gets 30, and an empty list starts at 10.
            _stages.AddingNew += (s, e) => e.NewObject = new ProdRecipeStage
                { StageNo = _stages.Count == 0 ? 10 : _stages.Max(x => x.StageNo) + 10 };
            _lines = new BindingList<ProdRecipeLine>(r.Lines.ToList());
            _checks = new BindingList<ProdRecipeQcCheck>(r.QcChecks.ToList());
            gridStages.DataSource = _stages;
            gridItems.DataSource = _lines;
            gridQc.DataSource = _checks;
        }

        private void slkItem_EditValueChanged(object sender, EventArgs e)
        {
            if (_loading) return;
            var part = slkItem.EditValue as string;
            if (string.IsNullOrWhiteSpace(part)) return;
            // The name is filled only when it is blank, using the item's description, or the part
            // number if the description is null.
            if (string.IsNullOrWhiteSpace(txtName.Text) && _items.TryGetValue(part, out var item))
                txtName.Text = item.Description ?? part;
            // A new recipe for this item takes the next free version number automatically.
            if (RecipeId == 0)
            {
                // A failure here is ignored and the version is left as it was.
                try { spnVersion.Value = _store.NextRecipeVersion(part); }
                catch { /* the save reports a problem if so */ }
            }
        }

        private void viewItems_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            // Choosing an item on a line fills its description, so the cost sheet reads on its own.
            if (e.Column == colItemsPartNumber)
            {
                var l = viewItems.GetRow(e.RowHandle) as ProdRecipeLine;
                // The description is filled only when it is blank, so text the user typed is kept.
                if (l != null && string.IsNullOrWhiteSpace(l.Description) && l.PartNumber != null
                    && _items.TryGetValue(l.PartNumber, out var item))
                    viewItems.SetRowCellValue(e.RowHandle, colItemsDescription, item.Description);
            }
            // Runs on every cell change, since any column can change the total.
            UpdateCost();
        }

        private void recipeTotals_Changed(object sender, EventArgs e)
        {
            if (!_loading) UpdateCost();
        }

        private void viewItems_CustomUnboundColumnData(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDataEventArgs e)
        {
            // Supplies the unbound Est. cost column; its footer sum adds these values.
            if (e.Column != colItemsEstValue || !e.IsGetData) return;
            if (e.Row is ProdRecipeLine l) e.Value = (decimal)EstimatedValue(l);
        }

        /// <summary>
        /// One line's value per batch: for a stock item the unit cost the line carries, else the
        /// stock cost; for labour and overhead the rate or fixed cost the line carries. Waste is
        /// drawn against the good output, so it is included. A by-product reduces cost.
        /// </summary>
        private double EstimatedValue(ProdRecipeLine line)
        {
            // Example: a stock line with Qty 50, WastePct 4 and no UnitCost, whose item costs
            // 2.00, gives 50 × 1.04 × 2.00 = 104.00. As a ByProduct line it would give -104.00.
            double priceEach;
            if (ProdLineType.IsStockItem(line.LineType))
                priceEach = line.UnitCost ?? (line.PartNumber != null && _items.TryGetValue(line.PartNumber, out var item) ? item.Cost : 0);
            else if (line.LineType == "Labour")
                priceEach = line.UnitCost ?? _labourRate;
            else
                priceEach = line.UnitCost ?? 0;
            double gross = line.Qty * (1 + line.WastePct / 100.0) * priceEach;
            return line.LineType == "ByProduct" ? -gross : gross;
        }

        private void UpdateCost()
        {
            // Null until ShowRecipe has run.
            if (_lines == null) return;
            double cost = _lines.Sum(EstimatedValue);
            double batch = (double)spnBatchSize.Value;
            string unit = string.IsNullOrWhiteSpace(txtUnit.Text) ? "" : " (" + txtUnit.Text.Trim() + ")";
            // The per-unit figure appears only when the batch is above zero, so there is no
            // division by zero. For example, a cost of 1250 over a batch of 1000 shows 1.2500 per
            // unit.
            lblCost.Text = "Estimated cost per batch " + cost.ToString("n2")
                + (batch > 0 ? ", per unit" + unit + " " + (cost / batch).ToString("n4") : "")
                + ", before line time";
        }

        private ProdRecipe Collect()
        {
            // PartNumber becomes an empty string when no item is chosen. ShelfLifeDays is null
            // when its editor is empty, and DefaultLineId is null unless the lookup holds an int.
            var r = new ProdRecipe
            {
                Id = RecipeId,
                PartNumber = ((slkItem.EditValue as string) ?? "").Trim(),
                Name = txtName.Text,
                Version = (int)spnVersion.Value,
                OutputQty = (double)spnBatchSize.Value,
                OutputUnit = txtUnit.Text,
                ExpectedYieldPct = (double)spnYield.Value,
                ShelfLifeDays = spnShelf.EditValue != null ? (int?)Convert.ToInt32(spnShelf.Value) : null,
                DefaultLineId = lkLine.EditValue as int?,
                Active = chkActive.Checked,
                Notes = memoNotes.Text
            };
            r.Stages.AddRange(_stages);
            // Lines with no part, no description and a zero quantity are dropped, such as blank
            // rows left by the new-item row.
            r.Lines.AddRange(_lines.Where(l =>
                !string.IsNullOrWhiteSpace(l.PartNumber) || !string.IsNullOrWhiteSpace(l.Description) || l.Qty != 0));
            // Checks without a name are dropped; all stages are kept.
            r.QcChecks.AddRange(_checks.Where(c => !string.IsNullOrWhiteSpace(c.Name)));
            return r;
        }

        private void EndEdits()
        {
            // Commits the cell editor and current row of each grid, so values typed but not yet
            // accepted reach the lists before Collect reads them.
            foreach (var v in new[] { viewStages, viewItems, viewQc })
            {
                v.CloseEditor();
                v.UpdateCurrentRow();
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            EndEdits();
            // On failure Save has already shown a message, and the form stays open.
            if (Save(Collect()))
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void btnNewVersion_Click(object sender, EventArgs e)
        {
            EndEdits();
            var r = Collect();
            if (string.IsNullOrWhiteSpace(r.PartNumber))
            {
                ProductionUi.Warn(this, "Choose the item this recipe makes.");
                return;
            }
            // Read before Save, because Save overwrites RecipeId with the copy's id.
            int previousId = RecipeId;
            int previousVersion = r.Version;
            // Save a copy as a new row: a new header id and new detail rows, so the old version's
            // lines can never be edited through this one.
            r.Id = 0;
            r.Active = true;
            // The version comes from the store, not from the version editor.
            try { r.Version = _store.NextRecipeVersion(r.PartNumber); }
            catch (Exception ex) { ProductionUi.Error(this, "The next version number could not be read.", ex); return; }
            foreach (var st in r.Stages) st.Id = 0;
            foreach (var l in r.Lines) l.Id = 0;
            foreach (var c in r.QcChecks) c.Id = 0;
            // If the save fails, the form stays open.
            if (!Save(r)) return;
            // Asked only when the copy came from a recipe that was already saved.
            if (previousId > 0 && XtraMessageBox.Show(this,
                "Version " + r.Version + " is saved. Make version " + previousVersion
                + " inactive, so new batches use version " + r.Version + "?",
                "BravaZo", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                try { _store.SetRecipeActive(previousId, false, ProductionUi.CurrentUser); }
                catch (Exception ex) { ProductionUi.Error(this, "Version " + previousVersion + " could not be made inactive.", ex); }
            }
            // Closes with OK even when deactivating the old version fails, since the new version
            // is already saved.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Returns true only when the store accepted the recipe. ArgumentException and
        /// InvalidOperationException messages are shown as warnings.
        /// </summary>
        private bool Save(ProdRecipe recipe)
        {
            try
            {
                RecipeId = _store.SaveRecipe(recipe, ProductionUi.CurrentUser);
                return true;
            }
            catch (ArgumentException ex) { ProductionUi.Warn(this, ex.Message); }
            catch (InvalidOperationException ex) { ProductionUi.Warn(this, ex.Message); }
            catch (SqlException ex) when (ex.Number == 2601 || ex.Number == 2627)
            { ProductionUi.Warn(this, "This item already has a recipe with version " + recipe.Version + ". Choose another version number."); }
            catch (Exception ex) { ProductionUi.Error(this, "The recipe could not be saved.", ex); }
            return false;
        }

        /// <summary>
        /// Closes without saving. The designer also makes this the form's CancelButton, so Escape
        /// does the same.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e) { Close(); }
    }
}
