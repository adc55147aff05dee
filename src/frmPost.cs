/*
 * Collects one booking against a production batch and hands it to ProductionStore, in one of five
 * modes chosen by the caller: issue, return, book a planned line, add an unplanned line, or book
 * output. On load it reads settings, warehouses and shifts and pre-fills the editors for the mode.
 * Arrange then shows only the fields that apply, relabels them and stacks them without gaps. While
 * the user edits, UpdateInfo shows stock on hand or planned cost below the fields. Posting builds
 * a ProdOutput or ProdPosting from the visible editors; a stock shortage is asked about and, on
 * Yes, posted again with negative stock allowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using BravaZo.Data;

namespace BravaZo
{
    /// <summary>
    /// Issue, return, book time or book output against a batch. Issued and booked lines are
    /// pre-filled with the quantity still to come; a line that is not planned at all is
    /// entered here too, and is added to the batch as it is booked.
    /// </summary>
    public class frmPost : XtraForm
    {
        /// <summary>
        /// Set only after the store accepts the booking, together with DialogResult OK; it stays
        /// null when the dialog is cancelled or every attempt fails.
        /// </summary>
        public ProdPostResult Result { get; private set; }

        readonly ProductionStore _store;
        readonly ProdOrder _order;
        readonly PostMode _mode;
        readonly ProdOrderLine _line;          // the planned line, for issue/return/book
        /// <summary>
        /// True while the load fills the editors, so their change events neither rebuild the layout
        /// nor query stock before the defaults are complete.
        /// </summary>
        bool _loading;

        /// <summary>
        /// Starts as a fresh instance so it is never null before the load replaces it with the
        /// stored settings.
        /// </summary>
        ProdSettings _settings = new ProdSettings();

        /// <summary>
        /// The line is read by Issue, Return and Book; Unplanned and Output take their values from
        /// the editors and the order, so it may be null there.
        /// </summary>
        public frmPost(Data.ProductionStore store, ProdOrder order, PostMode mode, ProdOrderLine line = null)
        {
            InitializeComponent();
            _store = store;
            _order = order;
            _mode = mode;
            _line = line;
        }

        /// <summary>
        /// Unplanned lines take their type from the type picker; every other mode uses the planned
        /// line's type, which is null when there is no line.
        /// </summary>
        string LineType => _mode == PostMode.Unplanned
            ? cboLineType.EditValue as string
            : _line?.LineType;

        private void frmPost_Load(object sender, EventArgs e)
        {
            // Setting defaults fires EditValueChanged on the quantity and warehouse editors; the
            // flag keeps those handlers quiet until everything is filled, and finally clears it
            // even on failure.
            _loading = true;
            try
            {
                _settings = _store.GetSettings();
                cboWarehouse.Properties.Items.AddRange(_store.GetWarehouses().Cast<object>().ToArray());
                lkShift.Properties.DataSource = _store.GetShifts(false);

                if (_mode == PostMode.Unplanned)
                {
                    slkItem.Properties.DataSource = _store.GetItems();
                    // Material is preselected so Arrange has a type to lay the fields out for.
                    cboLineType.EditValue = "Material";
                }

                SetDefaults();
            }
            catch (Exception ex) { ProductionUi.Error(this, "The booking screen could not be loaded.", ex); Close(); return; }
            finally { _loading = false; }

            // Reached only when loading succeeded, since the catch closes the form and returns;
            // Arrange then lays out the rows and fills the info line once.
            Arrange();
        }

        void SetDefaults()
        {
            // What is still to come on the planned line, never below 0: planned 10 with 4 booked
            // gives 6, planned 10 with 12 booked gives 0.
            double remaining = _line == null ? 0 : Math.Max(0, _line.PlannedQty - _line.ActualQty);

            switch (_mode)
            {
                case PostMode.Issue:
                    spnQty.Value = (decimal)remaining;
                    // First picks the first non-blank of these, so the settings' raw material
                    // warehouse wins over the order's, which wins over the default.
                    cboWarehouse.EditValue = First(_settings.RawMaterialWarehouse, _order.Warehouse, _settings.DefaultWarehouse);
                    break;
                // Returns leave the quantity at the editor's starting 0; only the warehouse is
                // pre-filled.
                case PostMode.Return:
                    cboWarehouse.EditValue = First(_settings.RawMaterialWarehouse, _order.Warehouse, _settings.DefaultWarehouse);
                    break;
                case PostMode.Book:
                    spnQty.Value = (decimal)remaining;
                    // By-products go into stock, so they get a warehouse; labour and overhead get
                    // a rate instead. A labour line with no unit cost falls back to
                    // DefaultLabourRate, so cost 0 becomes the default while cost 25 stays 25;
                    // overhead keeps its own cost even at 0.
                    if (_line.LineType == "ByProduct")
                        cboWarehouse.EditValue = First(_order.Warehouse, _settings.DefaultWarehouse);
                    else
                        spnRate.EditValue = (decimal)(_line.UnitCost > 0 || _line.LineType != "Labour"
                            ? _line.UnitCost : _settings.DefaultLabourRate);
                    break;
                case PostMode.Unplanned:
                    cboWarehouse.EditValue = First(_settings.RawMaterialWarehouse, _order.Warehouse, _settings.DefaultWarehouse);
                    break;
                case PostMode.Output:
                    // Output still due: planned 100 with 60 good and 5 rejected gives 35, and
                    // overshooting the plan gives 0. The lot is the batch number, which Arrange
                    // makes read-only.
                    spnQty.Value = (decimal)Math.Max(0, _order.PlannedQty - _order.GoodQty - _order.RejectQty);
                    cboWarehouse.EditValue = First(_order.Warehouse, _settings.DefaultWarehouse);
                    txtLot.Text = _order.BatchNumber;
                    break;
            }
        }

        /// <summary>
        /// Returns the first value that is not null, empty or whitespace, trimmed; null when all
        /// are blank or none are given.
        /// </summary>
        static string First(params string[] values)
            => values.FirstOrDefault(v => !string.IsNullOrWhiteSpace(v))?.Trim();

        /// <summary>Show the fields that mean something for the line being booked.</summary>
        void Arrange()
        {
            var type = LineType;
            // Output always books into stock; other lines count as stock items as ProdLineType
            // decides for their type, and only stock lines show a warehouse.
            bool stock = _mode == PostMode.Output || ProdLineType.IsStockItem(type);
            bool physical = type == "Material" || type == "Packaging";

            void Show(Control label, Control editor, bool visible)
            {
                label.Visible = visible;
                editor.Visible = visible;
            }

            // Unplanned stock lines pick an item and unplanned non-stock lines type a description.
            // Rate applies to non-stock lines outside Output. The lot shows for output, or for
            // material and packaging being issued, returned or added, never when booking.
            Show(lblLineType, cboLineType, _mode == PostMode.Unplanned);
            Show(lblItem, slkItem, _mode == PostMode.Unplanned && stock);
            Show(lblDescription, txtDescription, _mode == PostMode.Unplanned && !stock);
            Show(lblReject, spnReject, _mode == PostMode.Output);
            Show(lblRate, spnRate, !stock && _mode != PostMode.Output);
            Show(lblWarehouse, cboWarehouse, stock);
            Show(lblLot, txtLot, _mode == PostMode.Output || (physical && _mode != PostMode.Book));
            txtLot.Properties.ReadOnly = _mode == PostMode.Output;

            lblQty.Text = _mode == PostMode.Output ? "Good units"
                        : type == "Labour" ? "Hours" : "Quantity";
            lblRate.Text = type == "Labour" ? "Rate per hour" : "Cost per unit";
            lblWarehouse.Text = (_mode == PostMode.Output || type == "ByProduct") ? "Into warehouse"
                              : _mode == PostMode.Return ? "Back to warehouse" : "From warehouse";
            // A trailing star marks a lot-tracked line.
            lblLot.Text = _mode == PostMode.Output ? "Batch (lot)"
                          : "Supplier lot" + (_line?.LotTracked == true ? " *" : "");

            // Esc keeps angle brackets in batch, part or description text from being read as
            // markup by the HTML-enabled labels.
            string batch = Esc(_order.BatchNumber + " (" + _order.OrderNumber + ")");
            string lineText = _line == null ? "" : Esc((_line.PartNumber is null ? "" : _line.PartNumber + "  ") + _line.Description);

            switch (_mode)
            {
                case PostMode.Issue:
                    Text = "Issue to batch";
                    lblWhat.Text = "Issue <b>" + lineText + "</b> to batch " + batch
                                 + ". It comes off stock at the item's current cost.";
                    break;
                case PostMode.Return:
                    Text = "Return from batch";
                    lblWhat.Text = "Return unused <b>" + lineText + "</b> from batch " + batch
                                 + " to stock, at the cost it was issued at.";
                    break;
                case PostMode.Book:
                    Text = type == "ByProduct" ? "Book by-product"
                         : type == "Labour" ? "Book labour" : "Book overhead";
                    lblWhat.Text = (type == "ByProduct"
                        ? "By-product <b>" + lineText + "</b> of batch " + batch + " goes into stock and reduces the batch's cost."
                        : "Book <b>" + lineText + "</b> on batch " + batch
                          + ". Enter a negative quantity to correct an earlier booking.");
                    break;
                case PostMode.Unplanned:
                    Text = "Unplanned item";
                    lblWhat.Text = "Book something the recipe didn't plan on batch " + batch + ". It is added to the batch's lines.";
                    break;
                case PostMode.Output:
                    Text = "Book output";
                    lblWhat.Text = "Good and rejected units of batch " + batch + ": <b>"
                                 + Esc(_order.PartNumber + "  " + _order.Description) + "</b>.";
                    break;
            }

            btnPost.Text = _mode == PostMode.Issue ? "Issue" : _mode == PostMode.Return ? "Return" : "Book";
            // StackRows must follow the visibility changes above, since it skips hidden rows when
            // placing them.
            StackRows();
            UpdateInfo();
        }

        /// <summary>Lay the visible rows out one under the other, leaving no gaps.</summary>
        void StackRows()
        {
            // The array fixes the top-to-bottom order; a row is placed only when its editor is
            // visible, and Arrange always hides a label together with its editor.
            var rows = new[]
            {
                (lblLineType, (Control)cboLineType), (lblItem, (Control)slkItem), (lblDescription, (Control)txtDescription),
                (lblQty, (Control)spnQty), (lblReject, (Control)spnReject), (lblRate, (Control)spnRate),
                (lblWarehouse, (Control)cboWarehouse), (lblLot, (Control)txtLot), (lblShift, (Control)lkShift),
                (lblNotes, (Control)txtNotes)
            };

            // Each visible row takes 30 pixels, with the label 3 lower to line up with the
            // editor's text. With lblWhat at 12 and 36 high, rows start at 58; five visible rows
            // put lblInfo at 212, ending at 264, so the client height becomes 312 and leaves room
            // for the bottom-anchored buttons.
            int top = lblWhat.Bottom + 10;
            foreach (var (label, editor) in rows)
            {
                if (!editor.Visible) continue;
                editor.Top = top;
                label.Top = top + 3;
                top += 30;
            }
            lblInfo.Top = top + 4;
            ClientSize = new System.Drawing.Size(ClientSize.Width, lblInfo.Bottom + 48);
        }

        private void cboLineType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A new type changes which fields apply, so the whole layout is rebuilt, which also
            // refreshes the info line.
            if (!_loading) Arrange();
        }

        /// <summary>
        /// Wired to the item, quantity and warehouse editors, the inputs that decide the stock
        /// figure.
        /// </summary>
        private void stockInfo_Changed(object sender, EventArgs e)
        {
            if (!_loading) UpdateInfo();
        }

        void UpdateInfo()
        {
            // Any failure while reading stock or cost only blanks the info line, so it never stops
            // the user from booking.
            try
            {
                // A missing warehouse is treated as empty and a typed one is trimmed before it is
                // used for the stock lookup.
                var warehouse = ((cboWarehouse.EditValue as string) ?? "").Trim();

                if (_mode == PostMode.Output)
                {
                    double std = _store.GetStandardUnitCost(_order.Id);
                    // The hold note appears only when the settings require QC release and the
                    // batch is not yet Released.
                    bool hold = _settings.RequireQcRelease && _order.QcStatus != "Released";
                    lblInfo.Text = "Good units are received at the planned cost of " + std.ToString("n4") + " each."
                                 + (hold ? "<br><b>They stay out of stock until QC releases the batch.</b>" : "");
                    return;
                }

                var part = _mode == PostMode.Unplanned ? slkItem.EditValue as string : _line?.PartNumber;
                var type = LineType;

                // Stock on hand is shown only for issues and for unplanned material or packaging,
                // and only once both an item and a warehouse are known; entering 12 with 10 on
                // hand adds the warning.
                if ((_mode == PostMode.Issue || (_mode == PostMode.Unplanned && physical(type))) && !string.IsNullOrWhiteSpace(part) && warehouse.Length > 0)
                {
                    double onHand = _store.GetStockOnHand(part, warehouse);
                    double qty = (double)spnQty.Value;
                    lblInfo.Text = "In stock in " + Esc(warehouse) + ": " + onHand.ToString("#,##0.###")
                                   + (qty > onHand ? "<br><b>That is less than you are issuing; stock will go below 0.</b>" : "");
                }
                else if (_mode == PostMode.Return && _line != null)
                {
                    // Returns show the quantity already booked on the line instead of stock.
                    lblInfo.Text = "Issued to this batch so far: " + _line.ActualQty.ToString("#,##0.###") + " " + Esc(_line.Unit ?? "");
                }
                else lblInfo.Text = "";
            }
            catch (Exception) { lblInfo.Text = ""; }

            // A local function, usable above its declaration.
            bool physical(string t) => t == "Material" || t == "Packaging";
        }

        /// <summary>
        /// Swaps angle brackets for look-alike characters rather than encoding them; null becomes
        /// empty.
        /// </summary>
        static string Esc(string s) => (s ?? "").Replace("<", "‹").Replace(">", "›");

        private void btnPost_Click(object sender, EventArgs e)
        {
            try
            {
                // Output goes through BookOutput; all other modes go through BookLine, which
                // refuses negative stock on this first try.
                Result = _mode == PostMode.Output ? BookOutput() : BookLine(false);
                DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
            }
            catch (ProdStockShortageException shortage)
            {
                // A shortage is confirmed with the user. On Yes the booking is posted again
                // through BookLine with AllowNegativeStock set, and any error from that second try
                // is shown while the dialog stays open.
                if (DevExpress.XtraEditors.XtraMessageBox.Show(this,
                        shortage.Message + "\n\nIssue it anyway? Stock in " + shortage.Warehouse + " will go below 0.",
                        "BravaZo", System.Windows.Forms.MessageBoxButtons.YesNo,
                        System.Windows.Forms.MessageBoxIcon.Warning) != System.Windows.Forms.DialogResult.Yes)
                    return; // stay on the screen; quantity, warehouse, batch all still as typed
                try
                {
                    Result = BookLine(true);
                    DialogResult = System.Windows.Forms.DialogResult.OK;
                    Close();
                }
                catch (Exception ex) { ShowProblem(ex); }
            }
            catch (Exception ex)
            {
                ShowProblem(ex);
            }
        }

        /// <summary>A problem you can see the cause of gets a warning; only the unexpected gets the error report.</summary>
        void ShowProblem(Exception exc)
        {
            // Argument and invalid-operation exceptions carry a message meant for the user and
            // become a warning; anything else gets the error report.
            if (exc is ArgumentException || exc is InvalidOperationException)
                ProductionUi.Warn(this, exc.Message);
            else
                ProductionUi.Error(this, "It could not be booked.", exc);
        }

        /// <summary>
        /// Spin values are decimals converted to double; an empty shift lookup gives a null
        /// ShiftId.
        /// </summary>
        ProdPostResult BookOutput() => _store.BookOutput(new ProdOutput
        {
            OrderId = _order.Id,
            GoodQty = (double)spnQty.Value,
            RejectQty = (double)spnReject.Value,
            Warehouse = cboWarehouse.EditValue as string,
            ShiftId = lkShift.EditValue as int?,
            Notes = txtNotes.Text
        }, ProductionUi.CurrentUser);

        ProdPostResult BookLine(bool allowNegative)
        {
            string type = LineType;
            // Issue and Return follow the mode. A booked or unplanned line follows its type, and
            // material or packaging falls through to Issue, so an unplanned material is issued to
            // the batch.
            string transType = _mode == PostMode.Issue ? "Issue"
                            : _mode == PostMode.Return ? "Return"
                            : type == "Labour" ? "Labour"
                            : type == "Overhead" ? "Overhead"
                            : type == "ByProduct" ? "ByProduct"
                            : "Issue";

            // Part number comes only from the unplanned item picker, while a planned line is
            // identified by OrderLineId. Rate, warehouse and lot are sent only when their editor
            // is visible, so values left in hidden fields are not posted; a blank rate goes as
            // null.
            return _store.Post(new ProdPosting
            {
                OrderId = _order.Id,
                OrderLineId = _line?.Id,
                TransType = transType,
                LineType = type,
                PartNumber = _mode == PostMode.Unplanned ? slkItem.EditValue as string : null,
                Description = txtDescription.Text,
                Qty = (double)spnQty.Value,
                UnitCost = spnRate.Visible && spnRate.EditValue != null ? (double?)spnRate.Value : null,
                Warehouse = cboWarehouse.Visible ? cboWarehouse.EditValue as string : null,
                LotNumber = txtLot.Visible ? txtLot.Text : null,
                ShiftId = lkShift.EditValue as int?,
                Notes = txtNotes.Text,
                AllowNegativeStock = allowNegative
            }, ProductionUi.CurrentUser);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Closes without setting Result, so the caller sees it as null.
            Close();
        }

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.LabelControl lblWhat;
        private DevExpress.XtraEditors.LabelControl lblLineType;
        private DevExpress.XtraEditors.ComboBoxEdit cboLineType;
        private DevExpress.XtraEditors.LabelControl lblItem;
        private DevExpress.XtraEditors.SearchLookUpEdit slkItem;
        private DevExpress.XtraGrid.Views.Grid.GridView slkItemView;
        private DevExpress.XtraEditors.LabelControl lblDescription;
        private DevExpress.XtraEditors.TextEdit txtDescription;
        private DevExpress.XtraEditors.LabelControl lblQty;
        private DevExpress.XtraEditors.SpinEdit spnQty;
        private DevExpress.XtraEditors.LabelControl lblReject;
        private DevExpress.XtraEditors.SpinEdit spnReject;
        private DevExpress.XtraEditors.LabelControl lblRate;
        private DevExpress.XtraEditors.SpinEdit spnRate;
        private DevExpress.XtraEditors.LabelControl lblWarehouse;
        private DevExpress.XtraEditors.ComboBoxEdit cboWarehouse;
        private DevExpress.XtraEditors.LabelControl lblLot;
        private DevExpress.XtraEditors.TextEdit txtLot;
        private DevExpress.XtraEditors.LabelControl lblShift;
        private DevExpress.XtraEditors.LookUpEdit lkShift;
        private DevExpress.XtraEditors.LabelControl lblNotes;
        private DevExpress.XtraEditors.TextEdit txtNotes;
        private DevExpress.XtraEditors.LabelControl lblInfo;
        private DevExpress.XtraEditors.SimpleButton btnPost;
        private DevExpress.XtraEditors.SimpleButton btnCancel;

        /// <summary>
        /// Releases the designer container when there is one, then the base form and its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places every row at a fixed spot that StackRows later moves, and wires the change
        /// events. The quantity may go down to -999,999,999 (the sign bit in the decimal's flags),
        /// matching the prompt to enter a negative quantity as a correction, while rejects and rate
        /// stop at 0 and the rate may be left blank. Enter posts and Esc cancels.
        /// </summary>
        private void InitializeComponent()
        {
            lblWhat = new DevExpress.XtraEditors.LabelControl();
            lblLineType = new DevExpress.XtraEditors.LabelControl();
            cboLineType = new DevExpress.XtraEditors.ComboBoxEdit();
            lblItem = new DevExpress.XtraEditors.LabelControl();
            slkItem = new DevExpress.XtraEditors.SearchLookUpEdit();
            slkItemView = new DevExpress.XtraGrid.Views.Grid.GridView();
            lblDescription = new DevExpress.XtraEditors.LabelControl();
            txtDescription = new DevExpress.XtraEditors.TextEdit();
            lblQty = new DevExpress.XtraEditors.LabelControl();
            spnQty = new DevExpress.XtraEditors.SpinEdit();
            lblReject = new DevExpress.XtraEditors.LabelControl();
            spnReject = new DevExpress.XtraEditors.SpinEdit();
            lblRate = new DevExpress.XtraEditors.LabelControl();
            spnRate = new DevExpress.XtraEditors.SpinEdit();
            lblWarehouse = new DevExpress.XtraEditors.LabelControl();
            cboWarehouse = new DevExpress.XtraEditors.ComboBoxEdit();
            lblLot = new DevExpress.XtraEditors.LabelControl();
            txtLot = new DevExpress.XtraEditors.TextEdit();
            lblShift = new DevExpress.XtraEditors.LabelControl();
            lkShift = new DevExpress.XtraEditors.LookUpEdit();
            lblNotes = new DevExpress.XtraEditors.LabelControl();
            txtNotes = new DevExpress.XtraEditors.TextEdit();
            lblInfo = new DevExpress.XtraEditors.LabelControl();
            btnPost = new DevExpress.XtraEditors.SimpleButton();
            btnCancel = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)cboLineType.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)slkItem.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)slkItemView).BeginInit();
            ((System.ComponentModel.ISupportInitialize)txtDescription.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)spnQty.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)spnReject.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)spnRate.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)cboWarehouse.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)txtLot.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lkShift.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)txtNotes.Properties).BeginInit();
            SuspendLayout();
            //
            // lblWhat
            //
            lblWhat.Location = new System.Drawing.Point(16, 12);
            lblWhat.Name = "lblWhat";
            lblWhat.TabIndex = 0;
            lblWhat.Text = "";
            lblWhat.Appearance.Options.UseTextOptions = true;
            lblWhat.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            lblWhat.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            lblWhat.AllowHtmlString = true;
            lblWhat.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            lblWhat.Size = new System.Drawing.Size(500, 36);
            //
            // lblLineType
            //
            lblLineType.Location = new System.Drawing.Point(16, 59);
            lblLineType.Name = "lblLineType";
            lblLineType.Size = new System.Drawing.Size(130, 13);
            lblLineType.TabIndex = 0;
            lblLineType.Text = "Type";
            //
            // cboLineType
            //
            cboLineType.Location = new System.Drawing.Point(150, 56);
            cboLineType.Name = "cboLineType";
            cboLineType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            cboLineType.Properties.Items.AddRange(new object[] { "Material", "Packaging", "Labour", "Overhead", "ByProduct" });
            cboLineType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            cboLineType.Size = new System.Drawing.Size(160, 20);
            cboLineType.TabIndex = 0;
            cboLineType.SelectedIndexChanged += new System.EventHandler(cboLineType_SelectedIndexChanged);
            //
            // lblItem
            //
            lblItem.Location = new System.Drawing.Point(16, 89);
            lblItem.Name = "lblItem";
            lblItem.Size = new System.Drawing.Size(130, 13);
            lblItem.TabIndex = 0;
            lblItem.Text = "Item";
            //
            // slkItem
            //
            slkItem.Location = new System.Drawing.Point(150, 86);
            slkItem.Name = "slkItem";
            slkItem.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            slkItem.Properties.DisplayMember = "PartNumber";
            slkItem.Properties.NullText = "";
            slkItem.Properties.PopupView = slkItemView;
            slkItem.Properties.ValueMember = "PartNumber";
            slkItem.Size = new System.Drawing.Size(360, 20);
            slkItem.TabIndex = 1;
            slkItem.EditValueChanged += new System.EventHandler(stockInfo_Changed);
            //
            // slkItemView
            //
            slkItemView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            slkItemView.Name = "slkItemView";
            slkItemView.OptionsSelection.EnableAppearanceFocusedCell = false;
            slkItemView.OptionsView.ShowGroupPanel = false;
            //
            // lblDescription
            //
            lblDescription.Location = new System.Drawing.Point(16, 119);
            lblDescription.Name = "lblDescription";
            lblDescription.Size = new System.Drawing.Size(130, 13);
            lblDescription.TabIndex = 0;
            lblDescription.Text = "Description";
            //
            // txtDescription
            //
            txtDescription.Location = new System.Drawing.Point(150, 116);
            txtDescription.Name = "txtDescription";
            txtDescription.Properties.MaxLength = 80;
            txtDescription.Size = new System.Drawing.Size(360, 20);
            txtDescription.TabIndex = 2;
            //
            // lblQty
            //
            lblQty.Location = new System.Drawing.Point(16, 149);
            lblQty.Name = "lblQty";
            lblQty.Size = new System.Drawing.Size(130, 13);
            lblQty.TabIndex = 0;
            lblQty.Text = "Quantity";
            //
            // spnQty
            //
            spnQty.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            spnQty.Location = new System.Drawing.Point(150, 146);
            spnQty.Name = "spnQty";
            spnQty.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            spnQty.Properties.DisplayFormat.FormatString = "#,##0.###";
            spnQty.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            spnQty.Properties.IsFloatValue = true;
            spnQty.Properties.MaxValue = new decimal(new int[] { 999999999, 0, 0, 0 });
            spnQty.Properties.MinValue = new decimal(new int[] { 999999999, 0, 0, int.MinValue });
            spnQty.Size = new System.Drawing.Size(140, 20);
            spnQty.TabIndex = 3;
            spnQty.EditValueChanged += new System.EventHandler(stockInfo_Changed);
            //
            // lblReject
            //
            lblReject.Location = new System.Drawing.Point(16, 179);
            lblReject.Name = "lblReject";
            lblReject.Size = new System.Drawing.Size(130, 13);
            lblReject.TabIndex = 0;
            lblReject.Text = "Rejected units";
            //
            // spnReject
            //
            spnReject.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            spnReject.Location = new System.Drawing.Point(150, 176);
            spnReject.Name = "spnReject";
            spnReject.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            spnReject.Properties.DisplayFormat.FormatString = "#,##0.###";
            spnReject.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            spnReject.Properties.IsFloatValue = true;
            spnReject.Properties.MaxValue = new decimal(new int[] { 999999999, 0, 0, 0 });
            spnReject.Properties.MinValue = new decimal(new int[] { 0, 0, 0, 0 });
            spnReject.Size = new System.Drawing.Size(140, 20);
            spnReject.TabIndex = 4;
            //
            // lblRate
            //
            lblRate.Location = new System.Drawing.Point(16, 209);
            lblRate.Name = "lblRate";
            lblRate.Size = new System.Drawing.Size(130, 13);
            lblRate.TabIndex = 0;
            lblRate.Text = "Rate";
            //
            // spnRate
            //
            spnRate.EditValue = null;
            spnRate.Location = new System.Drawing.Point(150, 206);
            spnRate.Name = "spnRate";
            spnRate.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            spnRate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            spnRate.Properties.DisplayFormat.FormatString = "n2";
            spnRate.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            spnRate.Properties.IsFloatValue = true;
            spnRate.Properties.MaxValue = new decimal(new int[] { 999999999, 0, 0, 0 });
            spnRate.Properties.MinValue = new decimal(new int[] { 0, 0, 0, 0 });
            spnRate.Size = new System.Drawing.Size(140, 20);
            spnRate.TabIndex = 5;
            //
            // lblWarehouse
            //
            lblWarehouse.Location = new System.Drawing.Point(16, 239);
            lblWarehouse.Name = "lblWarehouse";
            lblWarehouse.Size = new System.Drawing.Size(130, 13);
            lblWarehouse.TabIndex = 0;
            lblWarehouse.Text = "Warehouse";
            //
            // cboWarehouse
            //
            cboWarehouse.Location = new System.Drawing.Point(150, 236);
            cboWarehouse.Name = "cboWarehouse";
            cboWarehouse.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            cboWarehouse.Size = new System.Drawing.Size(200, 20);
            cboWarehouse.TabIndex = 6;
            cboWarehouse.EditValueChanged += new System.EventHandler(stockInfo_Changed);
            //
            // lblLot
            //
            lblLot.Location = new System.Drawing.Point(16, 269);
            lblLot.Name = "lblLot";
            lblLot.Size = new System.Drawing.Size(130, 13);
            lblLot.TabIndex = 0;
            lblLot.Text = "Lot number";
            //
            // txtLot
            //
            txtLot.Location = new System.Drawing.Point(150, 266);
            txtLot.Name = "txtLot";
            txtLot.Properties.MaxLength = 30;
            txtLot.Size = new System.Drawing.Size(200, 20);
            txtLot.TabIndex = 7;
            //
            // lblShift
            //
            lblShift.Location = new System.Drawing.Point(16, 299);
            lblShift.Name = "lblShift";
            lblShift.Size = new System.Drawing.Size(130, 13);
            lblShift.TabIndex = 0;
            lblShift.Text = "Shift";
            //
            // lkShift
            //
            lkShift.Location = new System.Drawing.Point(150, 296);
            lkShift.Name = "lkShift";
            lkShift.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            lkShift.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
                new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Shift")});
            lkShift.Properties.DisplayMember = "Name";
            lkShift.Properties.NullText = "";
            lkShift.Properties.ValueMember = "Id";
            lkShift.Size = new System.Drawing.Size(200, 20);
            lkShift.TabIndex = 8;
            //
            // lblNotes
            //
            lblNotes.Location = new System.Drawing.Point(16, 329);
            lblNotes.Name = "lblNotes";
            lblNotes.Size = new System.Drawing.Size(130, 13);
            lblNotes.TabIndex = 0;
            lblNotes.Text = "Notes";
            //
            // txtNotes
            //
            txtNotes.Location = new System.Drawing.Point(150, 326);
            txtNotes.Name = "txtNotes";
            txtNotes.Properties.MaxLength = 255;
            txtNotes.Size = new System.Drawing.Size(360, 20);
            txtNotes.TabIndex = 9;
            //
            // lblInfo
            //
            lblInfo.Location = new System.Drawing.Point(16, 360);
            lblInfo.Name = "lblInfo";
            lblInfo.TabIndex = 0;
            lblInfo.Text = "";
            lblInfo.Appearance.Options.UseTextOptions = true;
            lblInfo.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            lblInfo.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            lblInfo.AllowHtmlString = true;
            lblInfo.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            lblInfo.Size = new System.Drawing.Size(500, 52);
            //
            // btnPost
            //
            btnPost.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnPost.Location = new System.Drawing.Point(316, 430);
            btnPost.Name = "btnPost";
            btnPost.Size = new System.Drawing.Size(100, 26);
            btnPost.TabIndex = 10;
            btnPost.Text = "Book";
            btnPost.Click += new System.EventHandler(btnPost_Click);
            //
            // btnCancel
            //
            btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnCancel.Location = new System.Drawing.Point(422, 430);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(100, 26);
            btnCancel.TabIndex = 11;
            btnCancel.Text = "Cancel";
            btnCancel.Click += new System.EventHandler(btnCancel_Click);
            //
            // frmPost
            //
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(540, 470);
            Controls.Add(lblWhat);
            Controls.Add(lblLineType);
            Controls.Add(cboLineType);
            Controls.Add(lblItem);
            Controls.Add(slkItem);
            Controls.Add(lblDescription);
            Controls.Add(txtDescription);
            Controls.Add(lblQty);
            Controls.Add(spnQty);
            Controls.Add(lblReject);
            Controls.Add(spnReject);
            Controls.Add(lblRate);
            Controls.Add(spnRate);
            Controls.Add(lblWarehouse);
            Controls.Add(cboWarehouse);
            Controls.Add(lblLot);
            Controls.Add(txtLot);
            Controls.Add(lblShift);
            Controls.Add(lkShift);
            Controls.Add(lblNotes);
            Controls.Add(txtNotes);
            Controls.Add(lblInfo);
            Controls.Add(btnPost);
            Controls.Add(btnCancel);
            AcceptButton = btnPost;
            CancelButton = btnCancel;
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Load += new System.EventHandler(frmPost_Load);
            Name = "frmPost";
            Text = "Book";
            ((System.ComponentModel.ISupportInitialize)cboLineType.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)slkItem.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)slkItemView).EndInit();
            ((System.ComponentModel.ISupportInitialize)txtDescription.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)spnQty.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)spnReject.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)spnRate.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)cboWarehouse.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)txtLot.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)lkShift.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)txtNotes.Properties).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
