/*
 * Loads the plant lines, shifts and production settings from a ProductionStore into two editable
 * grids and a settings tab, and writes them all back when Save is pressed. Load fills the
 * warehouse pick lists first, then binds one BindingList of lines and one of ShiftRow wrappers,
 * whose times are held as HH:mm text. Save commits any open grid edit and runs Check. Only when
 * Check returns null does it parse the shift texts back to TimeSpan and save lines, shifts and
 * settings, in that order. Each id the store returns is written back onto its row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTab;

using BravaZo.Data;

namespace BravaZo
{
    /// <summary>
    /// The plant lines, the shifts, and the production settings — the three things a factory sets up once.
    /// </summary>
    public class frmPlantSetup : XtraForm
    {
        /// <summary>
        /// Bound to gridLines, so rows typed into the grid's bottom new-item row land here and are
        /// saved with the rest.
        /// </summary>
        private BindingList<PlantLine> _lines;
        /// <summary>
        /// Holds ShiftRow wrappers rather than ProdShift, so times are edited as free text and only
        /// checked when Save runs.
        /// </summary>
        private BindingList<ShiftRow> _shifts;
        private readonly ProductionStore _store = new ProductionStore();

        private IContainer components = null;
        private XtraTabControl tabSetup;
        private XtraTabPage tabLines;
        private XtraTabPage tabShifts;
        private XtraTabPage tabSettings;
        private RepositoryItemComboBox riWarehouse;
        private GridControl gridLines;
        private GridView viewLines;
        private GridColumn colLinesCode;
        private GridColumn colLinesName;
        private GridColumn colLinesLineKind;
        private GridColumn colLinesRatedUnitsPerHour;
        private GridColumn colLinesCostPerHour;
        private GridColumn colLinesCrewSize;
        private GridColumn colLinesWarehouse;
        private GridColumn colLinesActive;
        private GridControl gridShifts;
        private GridView viewShifts;
        private GridColumn colShiftsName;
        private GridColumn colShiftsStartText;
        private GridColumn colShiftsEndText;
        private GridColumn colShiftsHours;
        private GridColumn colShiftsActive;
        private LabelControl lblOrderPrefix;
        private TextEdit txtOrderPrefix;
        private LabelControl lblNextOrder;
        private SpinEdit spnNextOrder;
        private LabelControl lblBatchFormat;
        private TextEdit txtBatchFormat;
        private LabelControl lblDefaultWarehouse;
        private ComboBoxEdit cboDefaultWarehouse;
        private LabelControl lblRawWarehouse;
        private ComboBoxEdit cboRawWarehouse;
        private LabelControl lblLabourRate;
        private SpinEdit spnLabourRate;
        private LabelControl lblBatchFormatHelp;
        private CheckEdit chkRequireQc;
        private LabelControl lblAccounts;
        private LabelControl lblWip;
        private TextEdit txtWip;
        private LabelControl lblLabourRec;
        private TextEdit txtLabourRec;
        private LabelControl lblOverheadRec;
        private TextEdit txtOverheadRec;
        private LabelControl lblVariance;
        private TextEdit txtVariance;
        private LabelControl lblReject;
        private TextEdit txtReject;
        private PanelControl panelButtons;
        private SimpleButton btnSave;
        private SimpleButton btnClose;

        public frmPlantSetup()
        {
            InitializeComponent();
        }

        private void frmPlantSetup_Load(object sender, EventArgs e)
        {
            try
            {
                ProductionSchema.Ensure(null);

                // The one warehouse list fills the in-grid editor for each line's output warehouse
                // and both warehouse combos on the settings tab.
                var warehouses = _store.GetWarehouses().Cast<object>().ToArray();
                riWarehouse.Items.AddRange(warehouses);
                cboDefaultWarehouse.Properties.Items.AddRange(warehouses);
                cboRawWarehouse.Properties.Items.AddRange(warehouses);

                // Only active lines are loaded, so inactive lines never appear here and are never
                // re-saved from this form.
                _lines = new BindingList<PlantLine>(_store.GetPlantLines(includeInactive: false));
                gridLines.DataSource = _lines;

                // HH:mm is carried as text both ways.
                _shifts = new BindingList<ShiftRow>(_store.GetShifts(includeInactive: false)
                    .Select(s => new ShiftRow
                    {
                        Id = s.Id,
                        Name = s.Name,
                        StartText = s.StartTime.ToString("hh\\:mm"),
                        EndText = s.EndTime.ToString("hh\\:mm"),
                        Active = s.Active
                    })
                    .ToList());
                gridShifts.DataSource = _shifts;

                var settings = _store.GetSettings();
                txtOrderPrefix.Text = settings.OrderPrefix;
                spnNextOrder.Value = settings.NextOrderNumber;
                txtBatchFormat.Text = settings.BatchFormat;
                cboDefaultWarehouse.Text = settings.DefaultWarehouse;
                cboRawWarehouse.Text = settings.RawMaterialWarehouse;
                spnLabourRate.Value = (decimal)settings.DefaultLabourRate;
                chkRequireQc.Checked = settings.RequireQcRelease;
                txtWip.Text = settings.WipAccount;
                txtLabourRec.Text = settings.LabourRecoveryAccount;
                txtOverheadRec.Text = settings.OverheadRecoveryAccount;
                txtVariance.Text = settings.VarianceAccount;
                txtReject.Text = settings.RejectAccount;
            }
            catch (Exception ex)
            {
                // On any load failure the error is shown and the form closes, rather than staying
                // open with half-filled controls.
                ProductionUi.Error(this, "The plant setup could not be loaded.", ex);
                Close();
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Commit any grid cell still being edited before reading the bindings.
            viewLines.CloseEditor();
            viewLines.UpdateCurrentRow();
            viewShifts.CloseEditor();
            viewShifts.UpdateCurrentRow();

            // Check returns the first problem it finds, and nothing is written to the store until
            // it returns null.
            var problem = Check();
            if (problem != null) { ProductionUi.Warn(this, problem); return; }

            try
            {
                // Each save returns an id that is written back onto the row, so the next Save
                // passes that id as the row's Id.
                foreach (var line in _lines)
                    line.Id = _store.SavePlantLine(line);

                foreach (var row in _shifts)
                {
                    // The results can be ignored here because Check has just rejected any row
                    // whose start or end text fails to parse.
                    TryParseTime(row.StartText, out var start);
                    TryParseTime(row.EndText, out var end);
                    row.Id = _store.SaveShift(new ProdShift
                    {
                        Id = row.Id, Name = row.Name, StartTime = start, EndTime = end, Active = row.Active
                    });
                }

                // NextOrderNumber fits an int because spnNextOrder is limited to whole numbers
                // from 1 to 99999999; the labour rate goes from decimal to double.
                _store.SaveSettings(new ProdSettings
                {
                    OrderPrefix = txtOrderPrefix.Text,
                    NextOrderNumber = (int)spnNextOrder.Value,
                    BatchFormat = txtBatchFormat.Text,
                    DefaultWarehouse = cboDefaultWarehouse.Text,
                    RawMaterialWarehouse = cboRawWarehouse.Text,
                    DefaultLabourRate = (double)spnLabourRate.Value,
                    RequireQcRelease = chkRequireQc.Checked,
                    WipAccount = txtWip.Text,
                    LabourRecoveryAccount = txtLabourRec.Text,
                    OverheadRecoveryAccount = txtOverheadRec.Text,
                    VarianceAccount = txtVariance.Text,
                    RejectAccount = txtReject.Text
                });

                // Redraws both grids after ids were written back onto their bound rows.
                gridLines.RefreshDataSource();
                gridShifts.RefreshDataSource();
                ProductionUi.Info(this, "The plant setup is saved.");
            }
            catch (ArgumentException ex)
            {
                // An ArgumentException is shown as a warning with its own message; any other
                // failure is shown as an error together with the exception.
                ProductionUi.Warn(this, ex.Message);
            }
            catch (Exception ex)
            {
                ProductionUi.Error(this, "The plant setup could not be saved.", ex);
            }
        }

        /// <summary>First blocker for the whole setup, or null when it can be saved.</summary>
        private string Check()
        {
            // Codes are compared trimmed and ignoring case, so "L1" and " l1 " clash and are
            // reported once as "L1". Blank codes are skipped here and caught by the next test, so
            // duplicates are reported before blanks.
            var duplicateLines = _lines
                .Where(l => !string.IsNullOrWhiteSpace(l.Code))
                .GroupBy(l => l.Code.Trim(), StringComparer.OrdinalIgnoreCase)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key)
                .ToList();
            if (duplicateLines.Count > 0)
                return "Each plant line needs its own code. Used more than once: " + string.Join(", ", duplicateLines);
            if (_lines.Any(l => string.IsNullOrWhiteSpace(l.Code) || string.IsNullOrWhiteSpace(l.Name)))
                return "Every plant line needs a code and a name.";

            // Shifts are checked in list order, and the first one with a blank name or an
            // unparseable time ends the check.
            foreach (var row in _shifts)
            {
                if (string.IsNullOrWhiteSpace(row.Name))
                    return "Every shift needs a name.";
                if (!TryParseTime(row.StartText, out _) || !TryParseTime(row.EndText, out _))
                    return "Shift '" + row.Name + "': type the times as HH:mm, for example 06:00 and 14:00.";
            }
            // Every Name is known to be non-blank here, because the loop above has already
            // returned on any blank one, so Trim cannot fail.
            if (_shifts.GroupBy(s => s.Name.Trim(), StringComparer.OrdinalIgnoreCase).Any(g => g.Count() > 1))
                return "Each shift needs its own name.";

            // Only the literal {seq} is required; other tokens are not validated. A null text
            // counts as empty and fails.
            if (!(txtBatchFormat.Text ?? "").Contains("{seq}"))
                return "The batch number format needs {seq}, so two batches on the same line and day get different numbers.";

            return null;
        }

        /// <summary>
        /// Accepts "6:00", "06:00" and "0600", each with two-digit minutes. For example, "0615"
        /// gives 6 h 15 min. On failure the result is TimeSpan.Zero and false is returned, and a
        /// blank text is rejected before parsing.
        /// </summary>
        private static bool TryParseTime(string text, out TimeSpan time)
        {
            time = TimeSpan.Zero;
            if (string.IsNullOrWhiteSpace(text)) return false;
            return TimeSpan.TryParseExact(text.Trim(), new[] { "h\\:mm", "hh\\:mm", "hhmm" },
                       CultureInfo.InvariantCulture, out time)
                   && time >= TimeSpan.Zero && time < TimeSpan.FromDays(1);
        }

        /// <summary>
        /// Also runs on Esc, because the form's CancelButton is btnClose.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e) => Close();

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the three tab pages and the button panel. The lines grid uses riWarehouse as its
        /// warehouse column editor, both grids show a new-item row at the bottom, the shifts Hours
        /// column is read-only, and spnLabourRate is limited to 0 to 999999.
        /// </summary>
        private void InitializeComponent()
        {
            tabSetup = new XtraTabControl();
            tabLines = new XtraTabPage();
            tabShifts = new XtraTabPage();
            tabSettings = new XtraTabPage();
            riWarehouse = new RepositoryItemComboBox();
            gridLines = new GridControl();
            viewLines = new GridView();
            colLinesCode = new GridColumn();
            colLinesName = new GridColumn();
            colLinesLineKind = new GridColumn();
            colLinesRatedUnitsPerHour = new GridColumn();
            colLinesCostPerHour = new GridColumn();
            colLinesCrewSize = new GridColumn();
            colLinesWarehouse = new GridColumn();
            colLinesActive = new GridColumn();
            gridShifts = new GridControl();
            viewShifts = new GridView();
            colShiftsName = new GridColumn();
            colShiftsStartText = new GridColumn();
            colShiftsEndText = new GridColumn();
            colShiftsHours = new GridColumn();
            colShiftsActive = new GridColumn();
            lblOrderPrefix = new LabelControl();
            txtOrderPrefix = new TextEdit();
            lblNextOrder = new LabelControl();
            spnNextOrder = new SpinEdit();
            lblBatchFormat = new LabelControl();
            txtBatchFormat = new TextEdit();
            lblDefaultWarehouse = new LabelControl();
            cboDefaultWarehouse = new ComboBoxEdit();
            lblRawWarehouse = new LabelControl();
            cboRawWarehouse = new ComboBoxEdit();
            lblLabourRate = new LabelControl();
            spnLabourRate = new SpinEdit();
            lblBatchFormatHelp = new LabelControl();
            chkRequireQc = new CheckEdit();
            lblAccounts = new LabelControl();
            lblWip = new LabelControl();
            txtWip = new TextEdit();
            lblLabourRec = new LabelControl();
            txtLabourRec = new TextEdit();
            lblOverheadRec = new LabelControl();
            txtOverheadRec = new TextEdit();
            lblVariance = new LabelControl();
            txtVariance = new TextEdit();
            lblReject = new LabelControl();
            txtReject = new TextEdit();
            panelButtons = new PanelControl();
            btnSave = new SimpleButton();
            btnClose = new SimpleButton();
            ((ISupportInitialize)tabSetup).BeginInit();
            tabSetup.SuspendLayout();
            tabLines.SuspendLayout();
            tabShifts.SuspendLayout();
            tabSettings.SuspendLayout();
            ((ISupportInitialize)riWarehouse).BeginInit();
            ((ISupportInitialize)gridLines).BeginInit();
            ((ISupportInitialize)viewLines).BeginInit();
            ((ISupportInitialize)gridShifts).BeginInit();
            ((ISupportInitialize)viewShifts).BeginInit();
            ((ISupportInitialize)txtOrderPrefix.Properties).BeginInit();
            ((ISupportInitialize)spnNextOrder.Properties).BeginInit();
            ((ISupportInitialize)txtBatchFormat.Properties).BeginInit();
            ((ISupportInitialize)cboDefaultWarehouse.Properties).BeginInit();
            ((ISupportInitialize)cboRawWarehouse.Properties).BeginInit();
            ((ISupportInitialize)spnLabourRate.Properties).BeginInit();
            ((ISupportInitialize)chkRequireQc.Properties).BeginInit();
            ((ISupportInitialize)txtWip.Properties).BeginInit();
            ((ISupportInitialize)txtLabourRec.Properties).BeginInit();
            ((ISupportInitialize)txtOverheadRec.Properties).BeginInit();
            ((ISupportInitialize)txtVariance.Properties).BeginInit();
            ((ISupportInitialize)txtReject.Properties).BeginInit();
            ((ISupportInitialize)panelButtons).BeginInit();
            panelButtons.SuspendLayout();
            SuspendLayout();
            // tabSetup
            tabSetup.Dock = DockStyle.Fill;
            tabSetup.Location = new Point(0, 0);
            tabSetup.Name = "tabSetup";
            tabSetup.SelectedTabPage = tabLines;
            tabSetup.Size = new Size(800, 400);
            tabSetup.TabIndex = 1;
            tabSetup.TabPages.AddRange(new XtraTabPage[] { tabLines, tabShifts, tabSettings });
            // tabLines
            tabLines.Controls.Add(gridLines);
            tabLines.Name = "tabLines";
            tabLines.Size = new Size(798, 375);
            tabLines.Text = "Plant lines";
            // tabShifts
            tabShifts.Controls.Add(gridShifts);
            tabShifts.Name = "tabShifts";
            tabShifts.Size = new Size(798, 375);
            tabShifts.Text = "Shifts";
            // tabSettings
            tabSettings.Controls.Add(lblOrderPrefix);
            tabSettings.Controls.Add(txtOrderPrefix);
            tabSettings.Controls.Add(lblNextOrder);
            tabSettings.Controls.Add(spnNextOrder);
            tabSettings.Controls.Add(lblBatchFormat);
            tabSettings.Controls.Add(txtBatchFormat);
            tabSettings.Controls.Add(lblDefaultWarehouse);
            tabSettings.Controls.Add(cboDefaultWarehouse);
            tabSettings.Controls.Add(lblRawWarehouse);
            tabSettings.Controls.Add(cboRawWarehouse);
            tabSettings.Controls.Add(lblLabourRate);
            tabSettings.Controls.Add(spnLabourRate);
            tabSettings.Controls.Add(lblBatchFormatHelp);
            tabSettings.Controls.Add(chkRequireQc);
            tabSettings.Controls.Add(lblAccounts);
            tabSettings.Controls.Add(lblWip);
            tabSettings.Controls.Add(txtWip);
            tabSettings.Controls.Add(lblLabourRec);
            tabSettings.Controls.Add(txtLabourRec);
            tabSettings.Controls.Add(lblOverheadRec);
            tabSettings.Controls.Add(txtOverheadRec);
            tabSettings.Controls.Add(lblVariance);
            tabSettings.Controls.Add(txtVariance);
            tabSettings.Controls.Add(lblReject);
            tabSettings.Controls.Add(txtReject);
            tabSettings.Name = "tabSettings";
            tabSettings.Size = new Size(798, 375);
            tabSettings.Text = "Settings";
            // riWarehouse
            riWarehouse.AutoHeight = false;
            riWarehouse.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            riWarehouse.Name = "riWarehouse";
            // gridLines
            gridLines.Dock = DockStyle.Fill;
            gridLines.Location = new Point(0, 0);
            gridLines.MainView = viewLines;
            gridLines.Name = "gridLines";
            gridLines.RepositoryItems.AddRange(new RepositoryItem[] { riWarehouse });
            gridLines.Size = new Size(798, 375);
            gridLines.TabIndex = 0;
            gridLines.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { viewLines });
            // viewLines
            viewLines.Columns.AddRange(new GridColumn[] { colLinesCode, colLinesName, colLinesLineKind, colLinesRatedUnitsPerHour, colLinesCostPerHour, colLinesCrewSize, colLinesWarehouse, colLinesActive });
            viewLines.GridControl = gridLines;
            viewLines.Name = "viewLines";
            viewLines.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
            viewLines.OptionsView.ShowGroupPanel = false;
            // colLinesCode
            colLinesCode.Caption = "Code";
            colLinesCode.FieldName = "Code";
            colLinesCode.Name = "colLinesCode";
            colLinesCode.Visible = true;
            colLinesCode.VisibleIndex = 0;
            colLinesCode.Width = 70;
            // colLinesName
            colLinesName.Caption = "Name";
            colLinesName.FieldName = "Name";
            colLinesName.Name = "colLinesName";
            colLinesName.Visible = true;
            colLinesName.VisibleIndex = 1;
            colLinesName.Width = 200;
            // colLinesLineKind
            colLinesLineKind.Caption = "Kind";
            colLinesLineKind.FieldName = "LineKind";
            colLinesLineKind.Name = "colLinesLineKind";
            colLinesLineKind.Visible = true;
            colLinesLineKind.VisibleIndex = 2;
            colLinesLineKind.Width = 120;
            // colLinesRatedUnitsPerHour
            colLinesRatedUnitsPerHour.Caption = "Rated units/hour";
            colLinesRatedUnitsPerHour.DisplayFormat.FormatString = "#,##0.###";
            colLinesRatedUnitsPerHour.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            colLinesRatedUnitsPerHour.FieldName = "RatedUnitsPerHour";
            colLinesRatedUnitsPerHour.Name = "colLinesRatedUnitsPerHour";
            colLinesRatedUnitsPerHour.Visible = true;
            colLinesRatedUnitsPerHour.VisibleIndex = 3;
            colLinesRatedUnitsPerHour.Width = 100;
            // colLinesCostPerHour
            colLinesCostPerHour.Caption = "Cost/hour";
            colLinesCostPerHour.DisplayFormat.FormatString = "n2";
            colLinesCostPerHour.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            colLinesCostPerHour.FieldName = "CostPerHour";
            colLinesCostPerHour.Name = "colLinesCostPerHour";
            colLinesCostPerHour.Visible = true;
            colLinesCostPerHour.VisibleIndex = 4;
            colLinesCostPerHour.Width = 90;
            // colLinesCrewSize
            colLinesCrewSize.Caption = "Crew";
            colLinesCrewSize.FieldName = "CrewSize";
            colLinesCrewSize.Name = "colLinesCrewSize";
            colLinesCrewSize.Visible = true;
            colLinesCrewSize.VisibleIndex = 5;
            colLinesCrewSize.Width = 60;
            // colLinesWarehouse
            colLinesWarehouse.Caption = "Output warehouse";
            colLinesWarehouse.ColumnEdit = riWarehouse;
            colLinesWarehouse.FieldName = "Warehouse";
            colLinesWarehouse.Name = "colLinesWarehouse";
            colLinesWarehouse.Visible = true;
            colLinesWarehouse.VisibleIndex = 6;
            colLinesWarehouse.Width = 120;
            // colLinesActive
            colLinesActive.Caption = "Active";
            colLinesActive.FieldName = "Active";
            colLinesActive.Name = "colLinesActive";
            colLinesActive.Visible = true;
            colLinesActive.VisibleIndex = 7;
            colLinesActive.Width = 60;
            // gridShifts
            gridShifts.Dock = DockStyle.Fill;
            gridShifts.Location = new Point(0, 0);
            gridShifts.MainView = viewShifts;
            gridShifts.Name = "gridShifts";
            gridShifts.Size = new Size(798, 375);
            gridShifts.TabIndex = 0;
            gridShifts.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { viewShifts });
            // viewShifts
            viewShifts.Columns.AddRange(new GridColumn[] { colShiftsName, colShiftsStartText, colShiftsEndText, colShiftsHours, colShiftsActive });
            viewShifts.GridControl = gridShifts;
            viewShifts.Name = "viewShifts";
            viewShifts.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
            viewShifts.OptionsView.ShowGroupPanel = false;
            // colShiftsName
            colShiftsName.Caption = "Shift";
            colShiftsName.FieldName = "Name";
            colShiftsName.Name = "colShiftsName";
            colShiftsName.Visible = true;
            colShiftsName.VisibleIndex = 0;
            colShiftsName.Width = 160;
            // colShiftsStartText
            colShiftsStartText.Caption = "Starts (HH:mm)";
            colShiftsStartText.FieldName = "StartText";
            colShiftsStartText.Name = "colShiftsStartText";
            colShiftsStartText.Visible = true;
            colShiftsStartText.VisibleIndex = 1;
            colShiftsStartText.Width = 100;
            // colShiftsEndText
            colShiftsEndText.Caption = "Ends (HH:mm)";
            colShiftsEndText.FieldName = "EndText";
            colShiftsEndText.Name = "colShiftsEndText";
            colShiftsEndText.Visible = true;
            colShiftsEndText.VisibleIndex = 2;
            colShiftsEndText.Width = 100;
            // colShiftsHours
            colShiftsHours.Caption = "Hours";
            colShiftsHours.DisplayFormat.FormatString = "n2";
            colShiftsHours.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            colShiftsHours.FieldName = "Hours";
            colShiftsHours.Name = "colShiftsHours";
            colShiftsHours.OptionsColumn.AllowEdit = false;
            colShiftsHours.Visible = true;
            colShiftsHours.VisibleIndex = 3;
            colShiftsHours.Width = 70;
            // colShiftsActive
            colShiftsActive.Caption = "Active";
            colShiftsActive.FieldName = "Active";
            colShiftsActive.Name = "colShiftsActive";
            colShiftsActive.Visible = true;
            colShiftsActive.VisibleIndex = 4;
            colShiftsActive.Width = 60;
            // lblOrderPrefix
            lblOrderPrefix.Location = new Point(16, 21);
            lblOrderPrefix.Name = "lblOrderPrefix";
            lblOrderPrefix.Size = new Size(160, 13);
            lblOrderPrefix.TabIndex = 0;
            lblOrderPrefix.Text = "Batch order prefix";
            // txtOrderPrefix
            txtOrderPrefix.Location = new Point(190, 18);
            txtOrderPrefix.Name = "txtOrderPrefix";
            txtOrderPrefix.Properties.MaxLength = 10;
            txtOrderPrefix.Size = new Size(100, 20);
            txtOrderPrefix.TabIndex = 1;
            // lblNextOrder
            lblNextOrder.Location = new Point(16, 51);
            lblNextOrder.Name = "lblNextOrder";
            lblNextOrder.Size = new Size(160, 13);
            lblNextOrder.TabIndex = 0;
            lblNextOrder.Text = "Next order number";
            // spnNextOrder
            spnNextOrder.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            spnNextOrder.Location = new Point(190, 48);
            spnNextOrder.Name = "spnNextOrder";
            spnNextOrder.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            spnNextOrder.Properties.DisplayFormat.FormatString = "n0";
            spnNextOrder.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            spnNextOrder.Properties.IsFloatValue = false;
            spnNextOrder.Properties.MaxValue = new decimal(new int[] { 99999999, 0, 0, 0 });
            spnNextOrder.Properties.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
            spnNextOrder.Size = new Size(100, 20);
            spnNextOrder.TabIndex = 2;
            // lblBatchFormat
            lblBatchFormat.Location = new Point(16, 81);
            lblBatchFormat.Name = "lblBatchFormat";
            lblBatchFormat.Size = new Size(160, 13);
            lblBatchFormat.TabIndex = 0;
            lblBatchFormat.Text = "Batch number format";
            // txtBatchFormat
            txtBatchFormat.Location = new Point(190, 78);
            txtBatchFormat.Name = "txtBatchFormat";
            txtBatchFormat.Properties.MaxLength = 30;
            txtBatchFormat.Size = new Size(200, 20);
            txtBatchFormat.TabIndex = 3;
            // lblDefaultWarehouse
            lblDefaultWarehouse.Location = new Point(16, 111);
            lblDefaultWarehouse.Name = "lblDefaultWarehouse";
            lblDefaultWarehouse.Size = new Size(160, 13);
            lblDefaultWarehouse.TabIndex = 0;
            lblDefaultWarehouse.Text = "Output warehouse";
            // cboDefaultWarehouse
            cboDefaultWarehouse.Location = new Point(190, 108);
            cboDefaultWarehouse.Name = "cboDefaultWarehouse";
            cboDefaultWarehouse.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            cboDefaultWarehouse.Size = new Size(200, 20);
            cboDefaultWarehouse.TabIndex = 4;
            // lblRawWarehouse
            lblRawWarehouse.Location = new Point(16, 141);
            lblRawWarehouse.Name = "lblRawWarehouse";
            lblRawWarehouse.Size = new Size(160, 13);
            lblRawWarehouse.TabIndex = 0;
            lblRawWarehouse.Text = "Raw material warehouse";
            // cboRawWarehouse
            cboRawWarehouse.Location = new Point(190, 138);
            cboRawWarehouse.Name = "cboRawWarehouse";
            cboRawWarehouse.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            cboRawWarehouse.Size = new Size(200, 20);
            cboRawWarehouse.TabIndex = 5;
            // lblLabourRate
            lblLabourRate.Location = new Point(16, 171);
            lblLabourRate.Name = "lblLabourRate";
            lblLabourRate.Size = new Size(160, 13);
            lblLabourRate.TabIndex = 0;
            lblLabourRate.Text = "Default labour rate/hour";
            // spnLabourRate
            spnLabourRate.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            spnLabourRate.Location = new Point(190, 168);
            spnLabourRate.Name = "spnLabourRate";
            spnLabourRate.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            spnLabourRate.Properties.DisplayFormat.FormatString = "n2";
            spnLabourRate.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            spnLabourRate.Properties.IsFloatValue = true;
            spnLabourRate.Properties.MaxValue = new decimal(new int[] { 999999, 0, 0, 0 });
            spnLabourRate.Properties.MinValue = new decimal(new int[] { 0, 0, 0, 0 });
            spnLabourRate.Size = new Size(100, 20);
            spnLabourRate.TabIndex = 6;
            // lblBatchFormatHelp
            lblBatchFormatHelp.Location = new Point(400, 81);
            lblBatchFormatHelp.Name = "lblBatchFormatHelp";
            lblBatchFormatHelp.Size = new Size(330, 13);
            lblBatchFormatHelp.TabIndex = 0;
            lblBatchFormatHelp.Text = "{line} {yyyy} {yy} {mm} {dd} {ddd} (day of year) {seq}";
            // chkRequireQc
            chkRequireQc.Location = new Point(188, 198);
            chkRequireQc.Name = "chkRequireQc";
            chkRequireQc.Properties.Caption = "Finished stock needs QC release before it can be sold";
            chkRequireQc.Size = new Size(400, 20);
            chkRequireQc.TabIndex = 7;
            // lblAccounts
            lblAccounts.Location = new Point(16, 258);
            lblAccounts.Name = "lblAccounts";
            lblAccounts.Size = new Size(400, 13);
            lblAccounts.TabIndex = 0;
            lblAccounts.Text = "MelvinixAccN accounts (used once posting to the ledger is added)";
            // lblWip
            lblWip.Location = new Point(16, 287);
            lblWip.Name = "lblWip";
            lblWip.Size = new Size(160, 13);
            lblWip.TabIndex = 0;
            lblWip.Text = "Work in progress";
            // txtWip
            txtWip.Location = new Point(190, 284);
            txtWip.Name = "txtWip";
            txtWip.Properties.MaxLength = 30;
            txtWip.Size = new Size(160, 20);
            txtWip.TabIndex = 8;
            // lblLabourRec
            lblLabourRec.Location = new Point(16, 317);
            lblLabourRec.Name = "lblLabourRec";
            lblLabourRec.Size = new Size(160, 13);
            lblLabourRec.TabIndex = 0;
            lblLabourRec.Text = "Labour recovery";
            // txtLabourRec
            txtLabourRec.Location = new Point(190, 314);
            txtLabourRec.Name = "txtLabourRec";
            txtLabourRec.Properties.MaxLength = 30;
            txtLabourRec.Size = new Size(160, 20);
            txtLabourRec.TabIndex = 9;
            // lblOverheadRec
            lblOverheadRec.Location = new Point(16, 347);
            lblOverheadRec.Name = "lblOverheadRec";
            lblOverheadRec.Size = new Size(160, 13);
            lblOverheadRec.TabIndex = 0;
            lblOverheadRec.Text = "Overhead recovery";
            // txtOverheadRec
            txtOverheadRec.Location = new Point(190, 344);
            txtOverheadRec.Name = "txtOverheadRec";
            txtOverheadRec.Properties.MaxLength = 30;
            txtOverheadRec.Size = new Size(160, 20);
            txtOverheadRec.TabIndex = 10;
            // lblVariance
            lblVariance.Location = new Point(16, 377);
            lblVariance.Name = "lblVariance";
            lblVariance.Size = new Size(160, 13);
            lblVariance.TabIndex = 0;
            lblVariance.Text = "Production variance";
            // txtVariance
            txtVariance.Location = new Point(190, 374);
            txtVariance.Name = "txtVariance";
            txtVariance.Properties.MaxLength = 30;
            txtVariance.Size = new Size(160, 20);
            txtVariance.TabIndex = 11;
            // lblReject
            lblReject.Location = new Point(16, 407);
            lblReject.Name = "lblReject";
            lblReject.Size = new Size(160, 13);
            lblReject.TabIndex = 0;
            lblReject.Text = "Rejects / scrap";
            // txtReject
            txtReject.Location = new Point(190, 404);
            txtReject.Name = "txtReject";
            txtReject.Properties.MaxLength = 30;
            txtReject.Size = new Size(160, 20);
            txtReject.TabIndex = 12;
            // panelButtons
            panelButtons.Controls.Add(btnSave);
            panelButtons.Controls.Add(btnClose);
            panelButtons.BorderStyle = BorderStyles.NoBorder;
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.Location = new Point(0, 0);
            panelButtons.Name = "panelButtons";
            panelButtons.Size = new Size(900, 44);
            panelButtons.TabIndex = 0;
            // btnSave
            btnSave.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnSave.Location = new Point(688, 9);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(100, 26);
            btnSave.TabIndex = 0;
            btnSave.Text = "Save";
            btnSave.Click += btnSave_Click;
            // btnClose
            btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnClose.Location = new Point(794, 9);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(100, 26);
            btnClose.TabIndex = 1;
            btnClose.Text = "Close";
            btnClose.Click += btnClose_Click;
            // frmPlantSetup
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(900, 560);
            Controls.Add(tabSetup);
            Controls.Add(panelButtons);
            CancelButton = btnClose;
            StartPosition = FormStartPosition.CenterParent;
            Load += frmPlantSetup_Load;
            Name = "frmPlantSetup";
            Text = "Plant setup";
            ((ISupportInitialize)tabSetup).EndInit();
            tabSetup.ResumeLayout(false);
            tabSetup.PerformLayout();
            tabLines.ResumeLayout(false);
            tabLines.PerformLayout();
            tabShifts.ResumeLayout(false);
            tabShifts.PerformLayout();
            tabSettings.ResumeLayout(false);
            tabSettings.PerformLayout();
            ((ISupportInitialize)riWarehouse).EndInit();
            ((ISupportInitialize)gridLines).EndInit();
            ((ISupportInitialize)viewLines).EndInit();
            ((ISupportInitialize)gridShifts).EndInit();
            ((ISupportInitialize)viewShifts).EndInit();
            ((ISupportInitialize)txtOrderPrefix.Properties).EndInit();
            ((ISupportInitialize)spnNextOrder.Properties).EndInit();
            ((ISupportInitialize)txtBatchFormat.Properties).EndInit();
            ((ISupportInitialize)cboDefaultWarehouse.Properties).EndInit();
            ((ISupportInitialize)cboRawWarehouse.Properties).EndInit();
            ((ISupportInitialize)spnLabourRate.Properties).EndInit();
            ((ISupportInitialize)chkRequireQc.Properties).EndInit();
            ((ISupportInitialize)txtWip.Properties).EndInit();
            ((ISupportInitialize)txtLabourRec.Properties).EndInit();
            ((ISupportInitialize)txtOverheadRec.Properties).EndInit();
            ((ISupportInitialize)txtVariance.Properties).EndInit();
            ((ISupportInitialize)txtReject.Properties).EndInit();
            ((ISupportInitialize)panelButtons).EndInit();
            panelButtons.ResumeLayout(false);
            panelButtons.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>A shift as edited in the shifts grid, with its times as HH:mm text.</summary>
        public class ShiftRow
        {
            /// <summary>
            /// Rows added in the grid start with the int default of 0 until a save writes back the
            /// store's id.
            /// </summary>
            public int Id { get; set; }
            public string Name { get; set; }
            public string StartText { get; set; }
            public string EndText { get; set; }
            /// <summary>
            /// Recomputed on every read from the two texts, so it follows edits as they happen. It
            /// is 0 while either time is blank or unparseable, and otherwise the Hours of a
            /// ProdShift built from the parsed pair.
            /// </summary>
            public double Hours
            {
                get
                {
                    if (!TryParseTime(StartText, out var s) || !TryParseTime(EndText, out var e))
                        return 0d;
                    return new ProdShift { StartTime = s, EndTime = e }.Hours;
                }
            }
            /// <summary>
            /// Defaults to true, so shifts added in the grid start out active.
            /// </summary>
            public bool Active { get; set; } = true;
        }
    }
}
