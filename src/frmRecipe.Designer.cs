using System;
using System.Windows.Forms;

namespace BravaZo
{
    partial class frmRecipe : DevExpress.XtraEditors.XtraForm
    {
        private System.ComponentModel.IContainer components = null;

        private DevExpress.XtraTab.XtraTabControl tabRecipe;
        private DevExpress.XtraTab.XtraTabPage tabStages;
        private DevExpress.XtraTab.XtraTabPage tabItems;
        private DevExpress.XtraTab.XtraTabPage tabQc;
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit riStageLine;
        private DevExpress.XtraEditors.Repository.RepositoryItemMemoExEdit riInstructions;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox riLineType;
        private DevExpress.XtraEditors.Repository.RepositoryItemSearchLookUpEdit riItem;
        private DevExpress.XtraGrid.Views.Grid.GridView riItemView;
        private DevExpress.XtraGrid.GridControl gridStages;
        private DevExpress.XtraGrid.Views.Grid.GridView viewStages;
        private DevExpress.XtraGrid.Columns.GridColumn colStagesStageNo;
        private DevExpress.XtraGrid.Columns.GridColumn colStagesName;
        private DevExpress.XtraGrid.Columns.GridColumn colStagesLineId;
        private DevExpress.XtraGrid.Columns.GridColumn colStagesStdHours;
        private DevExpress.XtraGrid.Columns.GridColumn colStagesInstructions;
        private DevExpress.XtraGrid.GridControl gridItems;
        private DevExpress.XtraGrid.Views.Grid.GridView viewItems;
        private DevExpress.XtraGrid.Columns.GridColumn colItemsLineType;
        private DevExpress.XtraGrid.Columns.GridColumn colItemsStageNo;
        private DevExpress.XtraGrid.Columns.GridColumn colItemsPartNumber;
        private DevExpress.XtraGrid.Columns.GridColumn colItemsDescription;
        private DevExpress.XtraGrid.Columns.GridColumn colItemsQty;
        private DevExpress.XtraGrid.Columns.GridColumn colItemsUnit;
        private DevExpress.XtraGrid.Columns.GridColumn colItemsUnitCost;
        private DevExpress.XtraGrid.Columns.GridColumn colItemsWastePct;
        private DevExpress.XtraGrid.Columns.GridColumn colItemsLotTracked;
        private DevExpress.XtraGrid.Columns.GridColumn colItemsEstValue;
        private DevExpress.XtraGrid.GridControl gridQc;
        private DevExpress.XtraGrid.Views.Grid.GridView viewQc;
        private DevExpress.XtraGrid.Columns.GridColumn colQcName;
        private DevExpress.XtraGrid.Columns.GridColumn colQcStageNo;
        private DevExpress.XtraGrid.Columns.GridColumn colQcUnit;
        private DevExpress.XtraGrid.Columns.GridColumn colQcTargetValue;
        private DevExpress.XtraGrid.Columns.GridColumn colQcMinValue;
        private DevExpress.XtraGrid.Columns.GridColumn colQcMaxValue;
        private DevExpress.XtraGrid.Columns.GridColumn colQcPassFailOnly;
        private DevExpress.XtraGrid.Columns.GridColumn colQcSamplesPerBatch;
        private DevExpress.XtraGrid.Columns.GridColumn colQcRequired;

        private DevExpress.XtraEditors.PanelControl panelHeader;
        private DevExpress.XtraEditors.LabelControl lblItem;
        private DevExpress.XtraEditors.SearchLookUpEdit slkItem;
        private DevExpress.XtraGrid.Views.Grid.GridView slkItemView;
        private DevExpress.XtraEditors.LabelControl lblName;
        private DevExpress.XtraEditors.TextEdit txtName;
        private DevExpress.XtraEditors.LabelControl lblVersion;
        private DevExpress.XtraEditors.SpinEdit spnVersion;
        private DevExpress.XtraEditors.LabelControl lblBatchSize;
        private DevExpress.XtraEditors.SpinEdit spnBatchSize;
        private DevExpress.XtraEditors.LabelControl lblUnit;
        private DevExpress.XtraEditors.TextEdit txtUnit;
        private DevExpress.XtraEditors.LabelControl lblYield;
        private DevExpress.XtraEditors.SpinEdit spnYield;
        private DevExpress.XtraEditors.LabelControl lblShelf;
        private DevExpress.XtraEditors.SpinEdit spnShelf;
        private DevExpress.XtraEditors.CheckEdit chkActive;
        private DevExpress.XtraEditors.LabelControl lblLine;
        private DevExpress.XtraEditors.LookUpEdit lkLine;
        private DevExpress.XtraEditors.LabelControl lblNotes;
        private DevExpress.XtraEditors.MemoEdit memoNotes;
        private DevExpress.XtraEditors.PanelControl panelButtons;
        private DevExpress.XtraEditors.LabelControl lblCost;
        private DevExpress.XtraEditors.SimpleButton btnNewVersion;
        private DevExpress.XtraEditors.SimpleButton btnSave;
        private DevExpress.XtraEditors.SimpleButton btnCancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tabRecipe = new DevExpress.XtraTab.XtraTabControl();
            this.tabStages = new DevExpress.XtraTab.XtraTabPage();
            this.tabItems = new DevExpress.XtraTab.XtraTabPage();
            this.tabQc = new DevExpress.XtraTab.XtraTabPage();
            this.riStageLine = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.riInstructions = new DevExpress.XtraEditors.Repository.RepositoryItemMemoExEdit();
            this.riLineType = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.riItem = new DevExpress.XtraEditors.Repository.RepositoryItemSearchLookUpEdit();
            this.riItemView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridStages = new DevExpress.XtraGrid.GridControl();
            this.viewStages = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colStagesStageNo = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colStagesName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colStagesLineId = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colStagesStdHours = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colStagesInstructions = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridItems = new DevExpress.XtraGrid.GridControl();
            this.viewItems = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colItemsLineType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colItemsStageNo = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colItemsPartNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colItemsDescription = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colItemsQty = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colItemsUnit = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colItemsUnitCost = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colItemsWastePct = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colItemsLotTracked = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colItemsEstValue = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridQc = new DevExpress.XtraGrid.GridControl();
            this.viewQc = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colQcName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colQcStageNo = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colQcUnit = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colQcTargetValue = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colQcMinValue = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colQcMaxValue = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colQcPassFailOnly = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colQcSamplesPerBatch = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colQcRequired = new DevExpress.XtraGrid.Columns.GridColumn();
            this.panelHeader = new DevExpress.XtraEditors.PanelControl();
            this.lblItem = new DevExpress.XtraEditors.LabelControl();
            this.slkItem = new DevExpress.XtraEditors.SearchLookUpEdit();
            this.slkItemView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.lblName = new DevExpress.XtraEditors.LabelControl();
            this.txtName = new DevExpress.XtraEditors.TextEdit();
            this.lblVersion = new DevExpress.XtraEditors.LabelControl();
            this.spnVersion = new DevExpress.XtraEditors.SpinEdit();
            this.lblBatchSize = new DevExpress.XtraEditors.LabelControl();
            this.spnBatchSize = new DevExpress.XtraEditors.SpinEdit();
            this.lblUnit = new DevExpress.XtraEditors.LabelControl();
            this.txtUnit = new DevExpress.XtraEditors.TextEdit();
            this.lblYield = new DevExpress.XtraEditors.LabelControl();
            this.spnYield = new DevExpress.XtraEditors.SpinEdit();
            this.lblShelf = new DevExpress.XtraEditors.LabelControl();
            this.spnShelf = new DevExpress.XtraEditors.SpinEdit();
            this.chkActive = new DevExpress.XtraEditors.CheckEdit();
            this.lblLine = new DevExpress.XtraEditors.LabelControl();
            this.lkLine = new DevExpress.XtraEditors.LookUpEdit();
            this.lblNotes = new DevExpress.XtraEditors.LabelControl();
            this.memoNotes = new DevExpress.XtraEditors.MemoEdit();
            this.panelButtons = new DevExpress.XtraEditors.PanelControl();
            this.lblCost = new DevExpress.XtraEditors.LabelControl();
            this.btnNewVersion = new DevExpress.XtraEditors.SimpleButton();
            this.btnSave = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.tabRecipe)).BeginInit();
            this.tabRecipe.SuspendLayout();
            this.tabStages.SuspendLayout();
            this.tabItems.SuspendLayout();
            this.tabQc.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.riStageLine)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riInstructions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riLineType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riItemView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridStages)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewStages)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridQc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewQc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelHeader)).BeginInit();
            this.panelHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.slkItem.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.slkItemView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnVersion.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnBatchSize.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtUnit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnYield.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnShelf.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkActive.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lkLine.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoNotes.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelButtons)).BeginInit();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabRecipe
            // 
            this.tabRecipe.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabRecipe.Location = new System.Drawing.Point(0, 0);
            this.tabRecipe.Name = "tabRecipe";
            this.tabRecipe.SelectedTabPage = this.tabStages;
            this.tabRecipe.Size = new System.Drawing.Size(800, 400);
            this.tabRecipe.TabIndex = 1;
            this.tabRecipe.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.tabStages,
            this.tabItems,
            this.tabQc});
            // 
            // tabStages
            // 
            this.tabStages.Controls.Add(this.gridStages);
            this.tabStages.Name = "tabStages";
            this.tabStages.Size = new System.Drawing.Size(798, 375);
            this.tabStages.Text = "Process stages";
            // 
            // tabItems
            // 
            this.tabItems.Controls.Add(this.gridItems);
            this.tabItems.Name = "tabItems";
            this.tabItems.Size = new System.Drawing.Size(798, 375);
            this.tabItems.Text = "Materials and costs";
            // 
            // tabQc
            // 
            this.tabQc.Controls.Add(this.gridQc);
            this.tabQc.Name = "tabQc";
            this.tabQc.Size = new System.Drawing.Size(798, 375);
            this.tabQc.Text = "QC checks";
            // 
            // riStageLine
            // 
            this.riStageLine.AutoHeight = false;
            this.riStageLine.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riStageLine.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Code", "Code"),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name")});
            this.riStageLine.DisplayMember = "Name";
            this.riStageLine.Name = "riStageLine";
            this.riStageLine.NullText = "(batch's line)";
            this.riStageLine.ValueMember = "Id";
            // 
            // riInstructions
            // 
            this.riInstructions.AutoHeight = false;
            this.riInstructions.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riInstructions.Name = "riInstructions";
            this.riInstructions.ShowIcon = false;
            // 
            // riLineType
            // 
            this.riLineType.AutoHeight = false;
            this.riLineType.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riLineType.Items.AddRange(new object[] {
            "Material",
            "Packaging",
            "Labour",
            "Overhead",
            "ByProduct"});
            this.riLineType.Name = "riLineType";
            this.riLineType.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // riItem
            // 
            this.riItem.AutoHeight = false;
            this.riItem.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riItem.DisplayMember = "PartNumber";
            this.riItem.Name = "riItem";
            this.riItem.NullText = "";
            this.riItem.PopupView = this.riItemView;
            this.riItem.ValueMember = "PartNumber";
            // 
            // riItemView
            // 
            this.riItemView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.riItemView.Name = "riItemView";
            this.riItemView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.riItemView.OptionsView.ShowGroupPanel = false;
            // 
            // gridStages
            // 
            this.gridStages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridStages.Location = new System.Drawing.Point(0, 0);
            this.gridStages.MainView = this.viewStages;
            this.gridStages.Name = "gridStages";
            this.gridStages.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.riStageLine,
            this.riInstructions});
            this.gridStages.Size = new System.Drawing.Size(798, 375);
            this.gridStages.TabIndex = 0;
            this.gridStages.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewStages});
            // 
            // viewStages
            // 
            this.viewStages.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colStagesStageNo,
            this.colStagesName,
            this.colStagesLineId,
            this.colStagesStdHours,
            this.colStagesInstructions});
            this.viewStages.GridControl = this.gridStages;
            this.viewStages.Name = "viewStages";
            this.viewStages.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
            this.viewStages.OptionsView.ShowGroupPanel = false;
            // 
            // colStagesStageNo
            // 
            this.colStagesStageNo.Caption = "Stage";
            this.colStagesStageNo.FieldName = "StageNo";
            this.colStagesStageNo.Name = "colStagesStageNo";
            this.colStagesStageNo.Visible = true;
            this.colStagesStageNo.VisibleIndex = 0;
            this.colStagesStageNo.Width = 60;
            // 
            // colStagesName
            // 
            this.colStagesName.Caption = "Name";
            this.colStagesName.FieldName = "Name";
            this.colStagesName.Name = "colStagesName";
            this.colStagesName.Visible = true;
            this.colStagesName.VisibleIndex = 1;
            this.colStagesName.Width = 200;
            // 
            // colStagesLineId
            // 
            this.colStagesLineId.Caption = "Plant line";
            this.colStagesLineId.ColumnEdit = this.riStageLine;
            this.colStagesLineId.FieldName = "LineId";
            this.colStagesLineId.Name = "colStagesLineId";
            this.colStagesLineId.Visible = true;
            this.colStagesLineId.VisibleIndex = 2;
            this.colStagesLineId.Width = 180;
            // 
            // colStagesStdHours
            // 
            this.colStagesStdHours.Caption = "Std hours per batch";
            this.colStagesStdHours.DisplayFormat.FormatString = "n2";
            this.colStagesStdHours.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colStagesStdHours.FieldName = "StdHours";
            this.colStagesStdHours.Name = "colStagesStdHours";
            this.colStagesStdHours.Visible = true;
            this.colStagesStdHours.VisibleIndex = 3;
            this.colStagesStdHours.Width = 120;
            // 
            // colStagesInstructions
            // 
            this.colStagesInstructions.Caption = "Instructions";
            this.colStagesInstructions.ColumnEdit = this.riInstructions;
            this.colStagesInstructions.FieldName = "Instructions";
            this.colStagesInstructions.Name = "colStagesInstructions";
            this.colStagesInstructions.Visible = true;
            this.colStagesInstructions.VisibleIndex = 4;
            this.colStagesInstructions.Width = 360;
            // 
            // gridItems
            // 
            this.gridItems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridItems.Location = new System.Drawing.Point(0, 0);
            this.gridItems.MainView = this.viewItems;
            this.gridItems.Name = "gridItems";
            this.gridItems.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.riLineType,
            this.riItem});
            this.gridItems.Size = new System.Drawing.Size(798, 375);
            this.gridItems.TabIndex = 0;
            this.gridItems.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewItems});
            // 
            // viewItems
            // 
            this.viewItems.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colItemsLineType,
            this.colItemsStageNo,
            this.colItemsPartNumber,
            this.colItemsDescription,
            this.colItemsQty,
            this.colItemsUnit,
            this.colItemsUnitCost,
            this.colItemsWastePct,
            this.colItemsLotTracked,
            this.colItemsEstValue});
            this.viewItems.GridControl = this.gridItems;
            this.viewItems.Name = "viewItems";
            this.viewItems.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
            this.viewItems.OptionsView.ShowGroupPanel = false;
            this.viewItems.OptionsView.ShowFooter = true;
            this.viewItems.CustomUnboundColumnData += new DevExpress.XtraGrid.Views.Base.CustomColumnDataEventHandler(this.viewItems_CustomUnboundColumnData);
            this.viewItems.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.viewItems_CellValueChanged);
            // 
            // colItemsLineType
            // 
            this.colItemsLineType.Caption = "Type";
            this.colItemsLineType.ColumnEdit = this.riLineType;
            this.colItemsLineType.FieldName = "LineType";
            this.colItemsLineType.Name = "colItemsLineType";
            this.colItemsLineType.Visible = true;
            this.colItemsLineType.VisibleIndex = 0;
            this.colItemsLineType.Width = 100;
            // 
            // colItemsStageNo
            // 
            this.colItemsStageNo.Caption = "Stage";
            this.colItemsStageNo.FieldName = "StageNo";
            this.colItemsStageNo.Name = "colItemsStageNo";
            this.colItemsStageNo.Visible = true;
            this.colItemsStageNo.VisibleIndex = 1;
            this.colItemsStageNo.Width = 55;
            // 
            // colItemsPartNumber
            // 
            this.colItemsPartNumber.Caption = "Item";
            this.colItemsPartNumber.ColumnEdit = this.riItem;
            this.colItemsPartNumber.FieldName = "PartNumber";
            this.colItemsPartNumber.Name = "colItemsPartNumber";
            this.colItemsPartNumber.Visible = true;
            this.colItemsPartNumber.VisibleIndex = 2;
            this.colItemsPartNumber.Width = 130;
            // 
            // colItemsDescription
            // 
            this.colItemsDescription.Caption = "Description";
            this.colItemsDescription.FieldName = "Description";
            this.colItemsDescription.Name = "colItemsDescription";
            this.colItemsDescription.Visible = true;
            this.colItemsDescription.VisibleIndex = 3;
            this.colItemsDescription.Width = 220;
            // 
            // colItemsQty
            // 
            this.colItemsQty.Caption = "Qty per batch";
            this.colItemsQty.DisplayFormat.FormatString = "#,##0.###";
            this.colItemsQty.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colItemsQty.FieldName = "Qty";
            this.colItemsQty.Name = "colItemsQty";
            this.colItemsQty.Visible = true;
            this.colItemsQty.VisibleIndex = 4;
            this.colItemsQty.Width = 90;
            // 
            // colItemsUnit
            // 
            this.colItemsUnit.Caption = "Unit";
            this.colItemsUnit.FieldName = "Unit";
            this.colItemsUnit.Name = "colItemsUnit";
            this.colItemsUnit.Visible = true;
            this.colItemsUnit.VisibleIndex = 5;
            this.colItemsUnit.Width = 55;
            // 
            // colItemsUnitCost
            // 
            this.colItemsUnitCost.Caption = "Rate / fixed cost";
            this.colItemsUnitCost.DisplayFormat.FormatString = "n2";
            this.colItemsUnitCost.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colItemsUnitCost.FieldName = "UnitCost";
            this.colItemsUnitCost.Name = "colItemsUnitCost";
            this.colItemsUnitCost.Visible = true;
            this.colItemsUnitCost.VisibleIndex = 6;
            this.colItemsUnitCost.Width = 100;
            // 
            // colItemsWastePct
            // 
            this.colItemsWastePct.Caption = "Waste %";
            this.colItemsWastePct.DisplayFormat.FormatString = "n1";
            this.colItemsWastePct.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colItemsWastePct.FieldName = "WastePct";
            this.colItemsWastePct.Name = "colItemsWastePct";
            this.colItemsWastePct.Visible = true;
            this.colItemsWastePct.VisibleIndex = 7;
            this.colItemsWastePct.Width = 65;
            // 
            // colItemsLotTracked
            // 
            this.colItemsLotTracked.Caption = "Lot tracked";
            this.colItemsLotTracked.FieldName = "LotTracked";
            this.colItemsLotTracked.Name = "colItemsLotTracked";
            this.colItemsLotTracked.Visible = true;
            this.colItemsLotTracked.VisibleIndex = 8;
            this.colItemsLotTracked.Width = 75;
            // 
            // colItemsEstValue
            // 
            this.colItemsEstValue.Caption = "Est. cost";
            this.colItemsEstValue.DisplayFormat.FormatString = "n2";
            this.colItemsEstValue.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colItemsEstValue.FieldName = "EstValue";
            this.colItemsEstValue.Name = "colItemsEstValue";
            this.colItemsEstValue.OptionsColumn.AllowEdit = false;
            this.colItemsEstValue.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "EstValue", "{0:n2}")});
            this.colItemsEstValue.UnboundType = DevExpress.Data.UnboundColumnType.Decimal;
            this.colItemsEstValue.Visible = true;
            this.colItemsEstValue.VisibleIndex = 9;
            this.colItemsEstValue.Width = 100;
            // 
            // gridQc
            // 
            this.gridQc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridQc.Location = new System.Drawing.Point(0, 0);
            this.gridQc.MainView = this.viewQc;
            this.gridQc.Name = "gridQc";
            this.gridQc.Size = new System.Drawing.Size(798, 375);
            this.gridQc.TabIndex = 0;
            this.gridQc.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewQc});
            // 
            // viewQc
            // 
            this.viewQc.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colQcName,
            this.colQcStageNo,
            this.colQcUnit,
            this.colQcTargetValue,
            this.colQcMinValue,
            this.colQcMaxValue,
            this.colQcPassFailOnly,
            this.colQcSamplesPerBatch,
            this.colQcRequired});
            this.viewQc.GridControl = this.gridQc;
            this.viewQc.Name = "viewQc";
            this.viewQc.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
            this.viewQc.OptionsView.ShowGroupPanel = false;
            // 
            // colQcName
            // 
            this.colQcName.Caption = "Check";
            this.colQcName.FieldName = "Name";
            this.colQcName.Name = "colQcName";
            this.colQcName.Visible = true;
            this.colQcName.VisibleIndex = 0;
            this.colQcName.Width = 180;
            // 
            // colQcStageNo
            // 
            this.colQcStageNo.Caption = "Stage";
            this.colQcStageNo.FieldName = "StageNo";
            this.colQcStageNo.Name = "colQcStageNo";
            this.colQcStageNo.Visible = true;
            this.colQcStageNo.VisibleIndex = 1;
            this.colQcStageNo.Width = 55;
            // 
            // colQcUnit
            // 
            this.colQcUnit.Caption = "Unit";
            this.colQcUnit.FieldName = "Unit";
            this.colQcUnit.Name = "colQcUnit";
            this.colQcUnit.Visible = true;
            this.colQcUnit.VisibleIndex = 2;
            this.colQcUnit.Width = 60;
            // 
            // colQcTargetValue
            // 
            this.colQcTargetValue.Caption = "Target";
            this.colQcTargetValue.DisplayFormat.FormatString = "#,##0.###";
            this.colQcTargetValue.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colQcTargetValue.FieldName = "TargetValue";
            this.colQcTargetValue.Name = "colQcTargetValue";
            this.colQcTargetValue.Visible = true;
            this.colQcTargetValue.VisibleIndex = 3;
            this.colQcTargetValue.Width = 80;
            // 
            // colQcMinValue
            // 
            this.colQcMinValue.Caption = "Min";
            this.colQcMinValue.DisplayFormat.FormatString = "#,##0.###";
            this.colQcMinValue.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colQcMinValue.FieldName = "MinValue";
            this.colQcMinValue.Name = "colQcMinValue";
            this.colQcMinValue.Visible = true;
            this.colQcMinValue.VisibleIndex = 4;
            this.colQcMinValue.Width = 80;
            // 
            // colQcMaxValue
            // 
            this.colQcMaxValue.Caption = "Max";
            this.colQcMaxValue.DisplayFormat.FormatString = "#,##0.###";
            this.colQcMaxValue.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colQcMaxValue.FieldName = "MaxValue";
            this.colQcMaxValue.Name = "colQcMaxValue";
            this.colQcMaxValue.Visible = true;
            this.colQcMaxValue.VisibleIndex = 5;
            this.colQcMaxValue.Width = 80;
            // 
            // colQcPassFailOnly
            // 
            this.colQcPassFailOnly.Caption = "Pass/fail only";
            this.colQcPassFailOnly.FieldName = "PassFailOnly";
            this.colQcPassFailOnly.Name = "colQcPassFailOnly";
            this.colQcPassFailOnly.Visible = true;
            this.colQcPassFailOnly.VisibleIndex = 6;
            this.colQcPassFailOnly.Width = 90;
            // 
            // colQcSamplesPerBatch
            // 
            this.colQcSamplesPerBatch.Caption = "Samples per batch";
            this.colQcSamplesPerBatch.FieldName = "SamplesPerBatch";
            this.colQcSamplesPerBatch.Name = "colQcSamplesPerBatch";
            this.colQcSamplesPerBatch.Visible = true;
            this.colQcSamplesPerBatch.VisibleIndex = 7;
            this.colQcSamplesPerBatch.Width = 110;
            // 
            // colQcRequired
            // 
            this.colQcRequired.Caption = "Required for release";
            this.colQcRequired.FieldName = "Required";
            this.colQcRequired.Name = "colQcRequired";
            this.colQcRequired.Visible = true;
            this.colQcRequired.VisibleIndex = 8;
            this.colQcRequired.Width = 120;
            // 
            // panelHeader
            // 
            this.panelHeader.Controls.Add(this.lblItem);
            this.panelHeader.Controls.Add(this.slkItem);
            this.panelHeader.Controls.Add(this.lblName);
            this.panelHeader.Controls.Add(this.txtName);
            this.panelHeader.Controls.Add(this.lblVersion);
            this.panelHeader.Controls.Add(this.spnVersion);
            this.panelHeader.Controls.Add(this.lblBatchSize);
            this.panelHeader.Controls.Add(this.spnBatchSize);
            this.panelHeader.Controls.Add(this.lblUnit);
            this.panelHeader.Controls.Add(this.txtUnit);
            this.panelHeader.Controls.Add(this.lblYield);
            this.panelHeader.Controls.Add(this.spnYield);
            this.panelHeader.Controls.Add(this.lblShelf);
            this.panelHeader.Controls.Add(this.spnShelf);
            this.panelHeader.Controls.Add(this.chkActive);
            this.panelHeader.Controls.Add(this.lblLine);
            this.panelHeader.Controls.Add(this.lkLine);
            this.panelHeader.Controls.Add(this.lblNotes);
            this.panelHeader.Controls.Add(this.memoNotes);
            this.panelHeader.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelHeader.Location = new System.Drawing.Point(0, 0);
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new System.Drawing.Size(1040, 152);
            this.panelHeader.TabIndex = 0;
            // 
            // lblItem
            // 
            this.lblItem.Location = new System.Drawing.Point(12, 17);
            this.lblItem.Name = "lblItem";
            this.lblItem.Size = new System.Drawing.Size(90, 13);
            this.lblItem.TabIndex = 0;
            this.lblItem.Text = "Makes item";
            // 
            // slkItem
            // 
            this.slkItem.Location = new System.Drawing.Point(110, 14);
            this.slkItem.Name = "slkItem";
            this.slkItem.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.slkItem.Properties.DisplayMember = "PartNumber";
            this.slkItem.Properties.NullText = "";
            this.slkItem.Properties.PopupView = this.slkItemView;
            this.slkItem.Properties.ValueMember = "PartNumber";
            this.slkItem.Size = new System.Drawing.Size(260, 20);
            this.slkItem.TabIndex = 0;
            this.slkItem.EditValueChanged += new EventHandler(this.slkItem_EditValueChanged);
            // 
            // slkItemView
            // 
            this.slkItemView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.slkItemView.Name = "slkItemView";
            this.slkItemView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.slkItemView.OptionsView.ShowGroupPanel = false;
            // 
            // lblName
            // 
            this.lblName.Location = new System.Drawing.Point(392, 17);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(80, 13);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "Recipe name";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(480, 14);
            this.txtName.Name = "txtName";
            this.txtName.Properties.MaxLength = 100;
            this.txtName.Size = new System.Drawing.Size(300, 20);
            this.txtName.TabIndex = 1;
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(800, 17);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(50, 13);
            this.lblVersion.TabIndex = 0;
            this.lblVersion.Text = "Version";
            // 
            // spnVersion
            // 
            this.spnVersion.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spnVersion.Location = new System.Drawing.Point(860, 14);
            this.spnVersion.Name = "spnVersion";
            this.spnVersion.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spnVersion.Properties.DisplayFormat.FormatString = "n0";
            this.spnVersion.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.spnVersion.Properties.IsFloatValue = false;
            this.spnVersion.Properties.MaxValue = new decimal(new int[] { 9999, 0, 0, 0 });
            this.spnVersion.Properties.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
            this.spnVersion.Size = new System.Drawing.Size(70, 20);
            this.spnVersion.TabIndex = 2;
            // 
            // lblBatchSize
            // 
            this.lblBatchSize.Location = new System.Drawing.Point(12, 45);
            this.lblBatchSize.Name = "lblBatchSize";
            this.lblBatchSize.Size = new System.Drawing.Size(90, 13);
            this.lblBatchSize.TabIndex = 0;
            this.lblBatchSize.Text = "Batch size";
            // 
            // spnBatchSize
            // 
            this.spnBatchSize.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spnBatchSize.Location = new System.Drawing.Point(110, 42);
            this.spnBatchSize.Name = "spnBatchSize";
            this.spnBatchSize.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spnBatchSize.Properties.DisplayFormat.FormatString = "#,##0.###";
            this.spnBatchSize.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.spnBatchSize.Properties.IsFloatValue = true;
            this.spnBatchSize.Properties.MaxValue = new decimal(new int[] { 999999999, 0, 0, 0 });
            this.spnBatchSize.Properties.MinValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spnBatchSize.Size = new System.Drawing.Size(120, 20);
            this.spnBatchSize.TabIndex = 3;
            this.spnBatchSize.EditValueChanged += new EventHandler(this.recipeTotals_Changed);
            // 
            // lblUnit
            // 
            this.lblUnit.Location = new System.Drawing.Point(240, 45);
            this.lblUnit.Name = "lblUnit";
            this.lblUnit.Size = new System.Drawing.Size(30, 13);
            this.lblUnit.TabIndex = 0;
            this.lblUnit.Text = "Unit";
            // 
            // txtUnit
            // 
            this.txtUnit.Location = new System.Drawing.Point(270, 42);
            this.txtUnit.Name = "txtUnit";
            this.txtUnit.Properties.MaxLength = 15;
            this.txtUnit.Size = new System.Drawing.Size(100, 20);
            this.txtUnit.TabIndex = 4;
            // 
            // lblYield
            // 
            this.lblYield.Location = new System.Drawing.Point(392, 45);
            this.lblYield.Name = "lblYield";
            this.lblYield.Size = new System.Drawing.Size(90, 13);
            this.lblYield.TabIndex = 0;
            this.lblYield.Text = "Expected yield %";
            // 
            // spnYield
            // 
            this.spnYield.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spnYield.Location = new System.Drawing.Point(480, 42);
            this.spnYield.Name = "spnYield";
            this.spnYield.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spnYield.Properties.DisplayFormat.FormatString = "n1";
            this.spnYield.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.spnYield.Properties.IsFloatValue = true;
            this.spnYield.Properties.MaxValue = new decimal(new int[] { 100, 0, 0, 0 });
            this.spnYield.Properties.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
            this.spnYield.Size = new System.Drawing.Size(80, 20);
            this.spnYield.TabIndex = 5;
            // 
            // lblShelf
            // 
            this.lblShelf.Location = new System.Drawing.Point(580, 45);
            this.lblShelf.Name = "lblShelf";
            this.lblShelf.Size = new System.Drawing.Size(90, 13);
            this.lblShelf.TabIndex = 0;
            this.lblShelf.Text = "Shelf life (days)";
            // 
            // spnShelf
            // 
            this.spnShelf.EditValue = null;
            this.spnShelf.Location = new System.Drawing.Point(680, 42);
            this.spnShelf.Name = "spnShelf";
            this.spnShelf.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            this.spnShelf.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spnShelf.Properties.DisplayFormat.FormatString = "n0";
            this.spnShelf.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.spnShelf.Properties.IsFloatValue = false;
            this.spnShelf.Properties.MaxValue = new decimal(new int[] { 36500, 0, 0, 0 });
            this.spnShelf.Properties.MinValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spnShelf.Size = new System.Drawing.Size(80, 20);
            this.spnShelf.TabIndex = 6;
            // 
            // chkActive
            // 
            this.chkActive.Location = new System.Drawing.Point(858, 42);
            this.chkActive.Name = "chkActive";
            this.chkActive.Properties.Caption = "Active";
            this.chkActive.Size = new System.Drawing.Size(80, 20);
            this.chkActive.TabIndex = 7;
            // 
            // lblLine
            // 
            this.lblLine.Location = new System.Drawing.Point(12, 73);
            this.lblLine.Name = "lblLine";
            this.lblLine.Size = new System.Drawing.Size(90, 13);
            this.lblLine.TabIndex = 0;
            this.lblLine.Text = "Default line";
            // 
            // lkLine
            // 
            this.lkLine.Location = new System.Drawing.Point(110, 70);
            this.lkLine.Name = "lkLine";
            this.lkLine.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lkLine.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Code", "Code"),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name")});
            this.lkLine.Properties.DisplayMember = "Name";
            this.lkLine.Properties.NullText = "";
            this.lkLine.Properties.ValueMember = "Id";
            this.lkLine.Size = new System.Drawing.Size(260, 20);
            this.lkLine.TabIndex = 8;
            // 
            // lblNotes
            // 
            this.lblNotes.Location = new System.Drawing.Point(12, 101);
            this.lblNotes.Name = "lblNotes";
            this.lblNotes.Size = new System.Drawing.Size(90, 13);
            this.lblNotes.TabIndex = 0;
            this.lblNotes.Text = "Notes";
            // 
            // memoNotes
            // 
            this.memoNotes.Location = new System.Drawing.Point(110, 98);
            this.memoNotes.Name = "memoNotes";
            this.memoNotes.Size = new System.Drawing.Size(820, 44);
            this.memoNotes.TabIndex = 9;
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.lblCost);
            this.panelButtons.Controls.Add(this.btnNewVersion);
            this.panelButtons.Controls.Add(this.btnSave);
            this.panelButtons.Controls.Add(this.btnCancel);
            this.panelButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButtons.Location = new System.Drawing.Point(0, 0);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(1040, 44);
            this.panelButtons.TabIndex = 0;
            // 
            // lblCost
            // 
            this.lblCost.Location = new System.Drawing.Point(12, 15);
            this.lblCost.Name = "lblCost";
            this.lblCost.Size = new System.Drawing.Size(560, 13);
            this.lblCost.TabIndex = 0;
            this.lblCost.Text = "";
            // 
            // btnNewVersion
            // 
            this.btnNewVersion.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btnNewVersion.Location = new System.Drawing.Point(616, 9);
            this.btnNewVersion.Name = "btnNewVersion";
            this.btnNewVersion.Size = new System.Drawing.Size(200, 26);
            this.btnNewVersion.TabIndex = 0;
            this.btnNewVersion.Text = "Save as new version";
            this.btnNewVersion.Click += new EventHandler(this.btnNewVersion_Click);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btnSave.Location = new System.Drawing.Point(824, 9);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(100, 26);
            this.btnSave.TabIndex = 1;
            this.btnSave.Text = "Save";
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.Location = new System.Drawing.Point(930, 9);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 26);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // frmRecipe
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1040, 680);
            this.Controls.Add(this.tabRecipe);
            this.Controls.Add(this.panelHeader);
            this.Controls.Add(this.panelButtons);
            this.CancelButton = this.btnCancel;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new EventHandler(this.frmRecipe_Load);
            this.Name = "frmRecipe";
            this.Text = "Recipe";
            ((System.ComponentModel.ISupportInitialize)(this.tabRecipe)).EndInit();
            this.tabRecipe.ResumeLayout(false);
            this.tabRecipe.PerformLayout();
            this.tabStages.ResumeLayout(false);
            this.tabStages.PerformLayout();
            this.tabItems.ResumeLayout(false);
            this.tabItems.PerformLayout();
            this.tabQc.ResumeLayout(false);
            this.tabQc.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.riStageLine)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riInstructions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riLineType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riItemView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridStages)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewStages)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridQc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewQc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelHeader)).EndInit();
            this.panelHeader.ResumeLayout(false);
            this.panelHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.slkItem.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.slkItemView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnVersion.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnBatchSize.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtUnit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnYield.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnShelf.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkActive.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lkLine.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoNotes.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelButtons)).EndInit();
            this.panelButtons.ResumeLayout(false);
            this.panelButtons.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
