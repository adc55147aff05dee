/*
 * Runs the main ribbon window, which shows one of three read-only grids (batches, recipes, plant
 * lines) filled from a single ProductionStore. Every path that can change data ends in
 * LoadCurrentTab, which reloads only the grid on the selected tab and writes that list's row count
 * to the status bar. On load, the production schema is ensured before any list is read, and a
 * failure there stops loading entirely. Open, the grid double-clicks and New batch all decide what
 * to act on from the selected tab and its focused row, and every dialog is modal and disposed when
 * it closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using BravaZo.Data;

namespace BravaZo
{
    public class frmProductionMain : RibbonForm
    {
        /// <summary>
        /// The one store instance for the form's lifetime; LoadCurrentTab is its only caller and
        /// uses it for all three lists.
        /// </summary>
        private readonly ProductionStore _store = new ProductionStore();

        public frmProductionMain()
        {
            InitializeComponent();

            // Icons are set after InitializeComponent because the bar items only exist once it has
            // run.
            ProductionUi.SetIcon(bbiNewBatch,    "icon%20builder/actions_add");
            ProductionUi.SetIcon(bbiOpen,        "outlook%20inspired/open");
            ProductionUi.SetIcon(bbiNewRecipe,   "business%20objects/bo_product");
            ProductionUi.SetIcon(bbiPlantSetup,  "icon%20builder/actions_settings");
            ProductionUi.SetIcon(bbiRefresh,     "icon%20builder/actions_refresh");
            ProductionUi.SetIcon(bciShowFinished, "outlook%20inspired/markcomplete");
        }

        private void frmProductionMain_Load(object sender, EventArgs e)
        {
            // The user caption is set before the schema step, so it shows even when that step
            // fails.
            bsiUser.Caption = ProductionUi.CurrentUser;

            try
            {
                // Must succeed before any store query; if it throws, the method returns early and
                // no grid gets a DataSource or count caption.
                ProductionSchema.Ensure(null);
            }
            catch (Exception ex)
            {
                ProductionUi.Error(this, "The production tables could not be set up.", ex);
                return;
            }

            // The designer selects tabOrders, so the batches list is the first one loaded.
            LoadCurrentTab();
        }

        // -- create --------------------------------------------------------

        private void bbiNewBatch_ItemClick(object sender, ItemClickEventArgs e)
        {
            // If the user happens to be looking at the recipes tab, seed the
            // batch from the highlighted recipe - it is the obvious starting
            // point for the common flow.
            int? dialogRecipeId = tabMain.SelectedTabPage != tabRecipes
                ? null
                : (viewRecipes.GetFocusedRow() as ProdRecipeListItem)?.Id;

            // The using block disposes the dialog even when it is cancelled, and the early return
            // then skips the refresh entirely.
            using (frmPlanBatch dialog = new frmPlanBatch(dialogRecipeId))
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;

                // Selecting the batches tab may already trigger a reload through
                // tabMain_SelectedPageChanged; the explicit call covers the case where batches was
                // already the current tab.
                tabMain.SelectedTabPage = tabOrders;
                LoadCurrentTab();
                // The batch opens only after the list reload, so the new row is already in the
                // grid behind the dialog.
                OpenBatch(dialog.CreatedOrderId);
            }
        }

        // -- open ----------------------------------------------------------

        private void bbiOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenFocused();
        }

        private void bbiNewRecipe_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Id 0 is what New recipe passes, whereas OpenFocused passes the focused row's Id.
            OpenRecipe(0);
        }

        private void bbiPlantSetup_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The dialog result is ignored, so closing it any way reloads the current tab.
            using (frmPlantSetup dialog = new frmPlantSetup())
            {
                dialog.ShowDialog(this);
            }
            LoadCurrentTab();
        }

        private void viewOrders_DoubleClick(object sender, EventArgs e)
        {
            OpenFocused();
        }

        private void viewRecipes_DoubleClick(object sender, EventArgs e)
        {
            OpenFocused();
        }

        private void viewLines_DoubleClick(object sender, EventArgs e)
        {
            // A double-click on a line opens the whole setup dialog rather than the clicked line;
            // e is passed as null, which the handler does not read.
            bbiPlantSetup_ItemClick(sender, null);
        }

        private void OpenFocused()
        {
            // Batches is the fallback branch, so any tab other than recipes or lines is treated as
            // the batches tab.
            if (tabMain.SelectedTabPage == tabRecipes)
            {
                ProdRecipeListItem recipe = viewRecipes.GetFocusedRow() as ProdRecipeListItem;
                // With no focused row, for example in an empty grid, nothing opens.
                if (recipe != null)
                    OpenRecipe(recipe.Id);
            }
            else if (tabMain.SelectedTabPage == tabLines)
            {
                bbiPlantSetup_ItemClick(this, null);
            }
            else
            {
                ProdOrderListItem order = viewOrders.GetFocusedRow() as ProdOrderListItem;
                if (order != null)
                    OpenBatch(order.Id);
            }
        }

        /// <summary>
        /// Shared by the New batch flow and OpenFocused, so both get the same reload on change.
        /// </summary>
        private void OpenBatch(int orderId)
        {
            using (frmBatch dialog = new frmBatch(orderId))
            {
                dialog.ShowDialog(this);

                // issuing / receiving / consuming / progressing / QC all
                // change this row even though the dialog may have been
                // cancelled, so refresh whenever it did anything.
                if (dialog.Changed)
                    LoadCurrentTab();
            }
        }

        private void OpenRecipe(int recipeId)
        {
            using (frmRecipe dialog = new frmRecipe(recipeId))
            {
                // The grid reloads only when the dialog returns OK while the recipes tab is
                // current; from any other tab the recipes list refreshes later, when its tab is
                // selected.
                if (dialog.ShowDialog(this) == DialogResult.OK
                    && tabMain.SelectedTabPage == tabRecipes)
                {
                    LoadCurrentTab();
                }
            }
        }

        private void bbiRefresh_ItemClick(object sender, ItemClickEventArgs e)
        {
            LoadCurrentTab();
        }

        /// <summary>
        /// Wired in the designer to CheckedChanged, so toggling the item reloads the current tab
        /// with the new flag.
        /// </summary>
        private void bciShowFinished_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            LoadCurrentTab();
        }

        private void tabMain_SelectedPageChanged(object sender, DevExpress.XtraTab.TabPageChangedEventArgs e)
        {
            LoadCurrentTab();
        }

        private void LoadCurrentTab()
        {
            // Read once, so the same flag goes to whichever store query runs below.
            bool includeFinished = bciShowFinished.Checked;
            Cursor = Cursors.WaitCursor;
            try
            {
                // Each branch assigns both count and unit, so the caption is always written when
                // no exception occurs.
                int count;
                string unit;

                if (tabMain.SelectedTabPage == tabRecipes)
                {
                    List<ProdRecipeListItem> recipes = _store.GetRecipes(includeFinished);
                    gridRecipes.DataSource = recipes;
                    count = recipes.Count;
                    unit = "recipes";
                }
                else if (tabMain.SelectedTabPage == tabLines)
                {
                    List<PlantLine> lines = _store.GetPlantLines(includeFinished);
                    gridLines.DataSource = lines;
                    count = lines.Count;
                    unit = "plant lines";
                }
                else
                {
                    List<ProdOrderListItem> orders = _store.GetOrders(includeFinished);
                    gridOrders.DataSource = orders;
                    count = orders.Count;
                    // Example: with Show finished off and 12 rows the status bar reads "12 open
                    // batches"; with it on it reads "12 batches". The recipe and line units never
                    // change with the flag.
                    unit = includeFinished ? "batches" : "open batches";
                }

                bsiCount.Caption = count + " " + unit;
            }
            catch (Exception ex)
            {
                // After an error, the grid keeps its previous DataSource and the status bar keeps
                // the previous count.
                ProductionUi.Error(this, "The list could not be loaded.", ex);
            }
            finally
            {
                // The cursor is restored in finally so it does not stay on the wait cursor after
                // an error.
                Cursor = Cursors.Default;
            }
        }

        // ---------------------------------------------------------------
        // DESIGNER
        // ---------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// All three views are read-only with an always-visible find panel. Only the batches view
        /// shows a footer, with a row count and sums of good quantity, rejects, cost to date and
        /// WIP value. Refresh is bound to F5.
        /// </summary>
        private void InitializeComponent()
        {
            this.ribbonControl = new DevExpress.XtraBars.Ribbon.RibbonControl();
            this.bbiNewBatch = new DevExpress.XtraBars.BarButtonItem();
            this.bbiOpen = new DevExpress.XtraBars.BarButtonItem();
            this.bbiNewRecipe = new DevExpress.XtraBars.BarButtonItem();
            this.bbiPlantSetup = new DevExpress.XtraBars.BarButtonItem();
            this.bbiRefresh = new DevExpress.XtraBars.BarButtonItem();
            this.bciShowFinished = new DevExpress.XtraBars.BarCheckItem();
            this.bsiUser = new DevExpress.XtraBars.BarStaticItem();
            this.bsiCount = new DevExpress.XtraBars.BarStaticItem();
            this.ribbonPageProduction = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.rpgBatch = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.rpgRecipes = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.rpgSetup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.rpgView = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonStatusBar = new DevExpress.XtraBars.Ribbon.RibbonStatusBar();
            this.tabMain = new DevExpress.XtraTab.XtraTabControl();
            this.tabOrders = new DevExpress.XtraTab.XtraTabPage();
            this.gridOrders = new DevExpress.XtraGrid.GridControl();
            this.viewOrders = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colOrderOrderNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOrderBatchNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOrderPartNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOrderDescription = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOrderLineCode = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOrderStatus = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOrderQcStatus = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOrderPlannedQty = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOrderGoodQty = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOrderRejectQty = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOrderYieldPct = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOrderPlannedStart = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOrderExpiryDate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOrderTotalCost = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOrderWipValue = new DevExpress.XtraGrid.Columns.GridColumn();
            this.tabRecipes = new DevExpress.XtraTab.XtraTabPage();
            this.gridRecipes = new DevExpress.XtraGrid.GridControl();
            this.viewRecipes = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colRecipePartNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colRecipeName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colRecipeVersion = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colRecipeOutputQty = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colRecipeOutputUnit = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colRecipeLineCode = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colRecipeStages = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colRecipeLines = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colRecipeQcChecks = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colRecipeActive = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colRecipeModifiedDate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.tabLines = new DevExpress.XtraTab.XtraTabPage();
            this.gridLines = new DevExpress.XtraGrid.GridControl();
            this.viewLines = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colLineCode = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colLineName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colLineLineKind = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colLineRatedUnitsPerHour = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colLineCostPerHour = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colLineCrewSize = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colLineWarehouse = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colLineActive = new DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.ribbonControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabMain)).BeginInit();
            this.tabMain.SuspendLayout();
            this.tabOrders.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridOrders)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewOrders)).BeginInit();
            this.tabRecipes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridRecipes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewRecipes)).BeginInit();
            this.tabLines.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridLines)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewLines)).BeginInit();
            this.SuspendLayout();
            // 
            // ribbonControl
            //
            this.ribbonControl.ExpandCollapseItem.Id = 0;
            this.ribbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.ribbonControl.ExpandCollapseItem,
            this.bbiNewBatch,
            this.bbiOpen,
            this.bbiNewRecipe,
            this.bbiPlantSetup,
            this.bbiRefresh,
            this.bciShowFinished,
            this.bsiUser,
            this.bsiCount});
            this.ribbonControl.Location = new System.Drawing.Point(0, 0);
            this.ribbonControl.MaxItemId = 9;
            this.ribbonControl.Name = "ribbonControl";
            this.ribbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.ribbonPageProduction});
            this.ribbonControl.ShowApplicationButton = DevExpress.Utils.DefaultBoolean.False;
            this.ribbonControl.ShowToolbarCustomizeItem = false;
            this.ribbonControl.Size = new System.Drawing.Size(1280, 158);
            this.ribbonControl.StatusBar = this.ribbonStatusBar;
            this.ribbonControl.Toolbar.ShowCustomizeItem = false;
            // 
            // bbiNewBatch
            //
            this.bbiNewBatch.Caption = "New batch";
            this.bbiNewBatch.Id = 5;
            this.bbiNewBatch.Name = "bbiNewBatch";
            this.bbiNewBatch.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiNewBatch_ItemClick);
            // 
            // bbiOpen
            //
            this.bbiOpen.Caption = "Open";
            this.bbiOpen.Id = 6;
            this.bbiOpen.Name = "bbiOpen";
            this.bbiOpen.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiOpen_ItemClick);
            // 
            // bbiNewRecipe
            //
            this.bbiNewRecipe.Caption = "New recipe";
            this.bbiNewRecipe.Id = 7;
            this.bbiNewRecipe.Name = "bbiNewRecipe";
            this.bbiNewRecipe.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiNewRecipe_ItemClick);
            // 
            // bbiPlantSetup
            //
            this.bbiPlantSetup.Caption = "Plant setup";
            this.bbiPlantSetup.Id = 8;
            this.bbiPlantSetup.Name = "bbiPlantSetup";
            this.bbiPlantSetup.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiPlantSetup_ItemClick);
            // 
            // bbiRefresh
            //
            this.bbiRefresh.Caption = "Refresh";
            this.bbiRefresh.Id = 1;
            this.bbiRefresh.ItemShortcut = new DevExpress.XtraBars.BarShortcut(System.Windows.Forms.Keys.F5);
            this.bbiRefresh.Name = "bbiRefresh";
            this.bbiRefresh.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiRefresh_ItemClick);
            // 
            // bciShowFinished
            //
            this.bciShowFinished.Caption = "Show finished";
            this.bciShowFinished.Id = 2;
            this.bciShowFinished.Name = "bciShowFinished";
            this.bciShowFinished.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.bciShowFinished_CheckedChanged);
            // 
            // bsiUser
            //
            this.bsiUser.Id = 3;
            this.bsiUser.Name = "bsiUser";
            // 
            // bsiCount
            //
            this.bsiCount.Id = 4;
            this.bsiCount.Name = "bsiCount";
            // 
            // ribbonPageProduction
            //
            this.ribbonPageProduction.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.rpgBatch,
            this.rpgRecipes,
            this.rpgSetup,
            this.rpgView});
            this.ribbonPageProduction.Name = "ribbonPageProduction";
            this.ribbonPageProduction.Text = "Production";
            // 
            // rpgBatch
            //
            this.rpgBatch.ItemLinks.Add(this.bbiNewBatch);
            this.rpgBatch.ItemLinks.Add(this.bbiOpen);
            this.rpgBatch.Name = "rpgBatch";
            this.rpgBatch.Text = "Batches";
            // 
            // rpgRecipes
            //
            this.rpgRecipes.ItemLinks.Add(this.bbiNewRecipe);
            this.rpgRecipes.Name = "rpgRecipes";
            this.rpgRecipes.Text = "Recipes";
            // 
            // rpgSetup
            //
            this.rpgSetup.ItemLinks.Add(this.bbiPlantSetup);
            this.rpgSetup.Name = "rpgSetup";
            this.rpgSetup.Text = "Plant";
            // 
            // rpgView
            //
            this.rpgView.ItemLinks.Add(this.bbiRefresh);
            this.rpgView.ItemLinks.Add(this.bciShowFinished);
            this.rpgView.Name = "rpgView";
            this.rpgView.Text = "View";
            // 
            // ribbonStatusBar
            //
            this.ribbonStatusBar.ItemLinks.Add(this.bsiUser);
            this.ribbonStatusBar.ItemLinks.Add(this.bsiCount);
            this.ribbonStatusBar.Location = new System.Drawing.Point(0, 737);
            this.ribbonStatusBar.Name = "ribbonStatusBar";
            this.ribbonStatusBar.Ribbon = this.ribbonControl;
            this.ribbonStatusBar.Size = new System.Drawing.Size(1280, 24);
            // 
            // tabMain
            //
            this.tabMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabMain.Location = new System.Drawing.Point(0, 158);
            this.tabMain.Name = "tabMain";
            this.tabMain.SelectedTabPage = this.tabOrders;
            this.tabMain.Size = new System.Drawing.Size(1280, 579);
            this.tabMain.TabIndex = 0;
            this.tabMain.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.tabOrders,
            this.tabRecipes,
            this.tabLines});
            this.tabMain.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.tabMain_SelectedPageChanged);
            // 
            // tabOrders
            //
            this.tabOrders.Controls.Add(this.gridOrders);
            this.tabOrders.Name = "tabOrders";
            this.tabOrders.Size = new System.Drawing.Size(1278, 554);
            this.tabOrders.Text = "Batches";
            // 
            // gridOrders
            //
            this.gridOrders.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridOrders.Location = new System.Drawing.Point(0, 0);
            this.gridOrders.MainView = this.viewOrders;
            this.gridOrders.MenuManager = this.ribbonControl;
            this.gridOrders.Name = "gridOrders";
            this.gridOrders.Size = new System.Drawing.Size(1278, 554);
            this.gridOrders.TabIndex = 0;
            this.gridOrders.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewOrders});
            // 
            // viewOrders
            //
            this.viewOrders.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colOrderOrderNumber,
            this.colOrderBatchNumber,
            this.colOrderPartNumber,
            this.colOrderDescription,
            this.colOrderLineCode,
            this.colOrderStatus,
            this.colOrderQcStatus,
            this.colOrderPlannedQty,
            this.colOrderGoodQty,
            this.colOrderRejectQty,
            this.colOrderYieldPct,
            this.colOrderPlannedStart,
            this.colOrderExpiryDate,
            this.colOrderTotalCost,
            this.colOrderWipValue});
            this.viewOrders.GridControl = this.gridOrders;
            this.viewOrders.Name = "viewOrders";
            this.viewOrders.OptionsBehavior.Editable = false;
            this.viewOrders.OptionsFind.AlwaysVisible = true;
            this.viewOrders.OptionsView.ShowFooter = true;
            this.viewOrders.OptionsView.ShowGroupPanel = false;
            this.viewOrders.DoubleClick += new System.EventHandler(this.viewOrders_DoubleClick);
            // 
            // colOrderOrderNumber
            //
            this.colOrderOrderNumber.Caption = "Order";
            this.colOrderOrderNumber.FieldName = "OrderNumber";
            this.colOrderOrderNumber.Name = "colOrderOrderNumber";
            this.colOrderOrderNumber.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Count, "OrderNumber", "{0} batches")});
            this.colOrderOrderNumber.Visible = true;
            this.colOrderOrderNumber.VisibleIndex = 0;
            this.colOrderOrderNumber.Width = 85;
            // 
            // colOrderBatchNumber
            //
            this.colOrderBatchNumber.Caption = "Batch";
            this.colOrderBatchNumber.FieldName = "BatchNumber";
            this.colOrderBatchNumber.Name = "colOrderBatchNumber";
            this.colOrderBatchNumber.Visible = true;
            this.colOrderBatchNumber.VisibleIndex = 1;
            this.colOrderBatchNumber.Width = 100;
            // 
            // colOrderPartNumber
            //
            this.colOrderPartNumber.Caption = "Item";
            this.colOrderPartNumber.FieldName = "PartNumber";
            this.colOrderPartNumber.Name = "colOrderPartNumber";
            this.colOrderPartNumber.Visible = true;
            this.colOrderPartNumber.VisibleIndex = 2;
            this.colOrderPartNumber.Width = 100;
            // 
            // colOrderDescription
            //
            this.colOrderDescription.Caption = "Description";
            this.colOrderDescription.FieldName = "Description";
            this.colOrderDescription.Name = "colOrderDescription";
            this.colOrderDescription.Visible = true;
            this.colOrderDescription.VisibleIndex = 3;
            this.colOrderDescription.Width = 200;
            // 
            // colOrderLineCode
            //
            this.colOrderLineCode.Caption = "Line";
            this.colOrderLineCode.FieldName = "LineCode";
            this.colOrderLineCode.Name = "colOrderLineCode";
            this.colOrderLineCode.Visible = true;
            this.colOrderLineCode.VisibleIndex = 4;
            this.colOrderLineCode.Width = 55;
            // 
            // colOrderStatus
            //
            this.colOrderStatus.Caption = "Status";
            this.colOrderStatus.FieldName = "Status";
            this.colOrderStatus.Name = "colOrderStatus";
            this.colOrderStatus.Visible = true;
            this.colOrderStatus.VisibleIndex = 5;
            this.colOrderStatus.Width = 75;
            // 
            // colOrderQcStatus
            //
            this.colOrderQcStatus.Caption = "QC";
            this.colOrderQcStatus.FieldName = "QcStatus";
            this.colOrderQcStatus.Name = "colOrderQcStatus";
            this.colOrderQcStatus.Visible = true;
            this.colOrderQcStatus.VisibleIndex = 6;
            this.colOrderQcStatus.Width = 75;
            // 
            // colOrderPlannedQty
            //
            this.colOrderPlannedQty.Caption = "Planned";
            this.colOrderPlannedQty.DisplayFormat.FormatString = "#,##0.##";
            this.colOrderPlannedQty.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colOrderPlannedQty.FieldName = "PlannedQty";
            this.colOrderPlannedQty.Name = "colOrderPlannedQty";
            this.colOrderPlannedQty.Visible = true;
            this.colOrderPlannedQty.VisibleIndex = 7;
            this.colOrderPlannedQty.Width = 70;
            // 
            // colOrderGoodQty
            //
            this.colOrderGoodQty.Caption = "Good";
            this.colOrderGoodQty.DisplayFormat.FormatString = "#,##0.##";
            this.colOrderGoodQty.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colOrderGoodQty.FieldName = "GoodQty";
            this.colOrderGoodQty.Name = "colOrderGoodQty";
            this.colOrderGoodQty.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "GoodQty", "{0:#,##0.##}")});
            this.colOrderGoodQty.Visible = true;
            this.colOrderGoodQty.VisibleIndex = 8;
            this.colOrderGoodQty.Width = 70;
            // 
            // colOrderRejectQty
            //
            this.colOrderRejectQty.Caption = "Rejects";
            this.colOrderRejectQty.DisplayFormat.FormatString = "#,##0.##";
            this.colOrderRejectQty.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colOrderRejectQty.FieldName = "RejectQty";
            this.colOrderRejectQty.Name = "colOrderRejectQty";
            this.colOrderRejectQty.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "RejectQty", "{0:#,##0.##}")});
            this.colOrderRejectQty.Visible = true;
            this.colOrderRejectQty.VisibleIndex = 9;
            this.colOrderRejectQty.Width = 65;
            // 
            // colOrderYieldPct
            //
            this.colOrderYieldPct.Caption = "Yield %";
            this.colOrderYieldPct.DisplayFormat.FormatString = "n1";
            this.colOrderYieldPct.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colOrderYieldPct.FieldName = "YieldPct";
            this.colOrderYieldPct.Name = "colOrderYieldPct";
            this.colOrderYieldPct.Visible = true;
            this.colOrderYieldPct.VisibleIndex = 10;
            this.colOrderYieldPct.Width = 60;
            // 
            // colOrderPlannedStart
            //
            this.colOrderPlannedStart.Caption = "Start";
            this.colOrderPlannedStart.DisplayFormat.FormatString = "g";
            this.colOrderPlannedStart.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.colOrderPlannedStart.FieldName = "PlannedStart";
            this.colOrderPlannedStart.Name = "colOrderPlannedStart";
            this.colOrderPlannedStart.Visible = true;
            this.colOrderPlannedStart.VisibleIndex = 11;
            this.colOrderPlannedStart.Width = 105;
            // 
            // colOrderExpiryDate
            //
            this.colOrderExpiryDate.Caption = "Expiry";
            this.colOrderExpiryDate.DisplayFormat.FormatString = "d";
            this.colOrderExpiryDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.colOrderExpiryDate.FieldName = "ExpiryDate";
            this.colOrderExpiryDate.Name = "colOrderExpiryDate";
            this.colOrderExpiryDate.Visible = true;
            this.colOrderExpiryDate.VisibleIndex = 12;
            this.colOrderExpiryDate.Width = 80;
            // 
            // colOrderTotalCost
            //
            this.colOrderTotalCost.Caption = "Cost to date";
            this.colOrderTotalCost.DisplayFormat.FormatString = "n2";
            this.colOrderTotalCost.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colOrderTotalCost.FieldName = "TotalCost";
            this.colOrderTotalCost.Name = "colOrderTotalCost";
            this.colOrderTotalCost.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "TotalCost", "{0:n2}")});
            this.colOrderTotalCost.Visible = true;
            this.colOrderTotalCost.VisibleIndex = 13;
            this.colOrderTotalCost.Width = 90;
            // 
            // colOrderWipValue
            //
            this.colOrderWipValue.Caption = "In WIP";
            this.colOrderWipValue.DisplayFormat.FormatString = "n2";
            this.colOrderWipValue.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colOrderWipValue.FieldName = "WipValue";
            this.colOrderWipValue.Name = "colOrderWipValue";
            this.colOrderWipValue.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "WipValue", "{0:n2}")});
            this.colOrderWipValue.Visible = true;
            this.colOrderWipValue.VisibleIndex = 14;
            this.colOrderWipValue.Width = 90;
            // 
            // tabRecipes
            //
            this.tabRecipes.Controls.Add(this.gridRecipes);
            this.tabRecipes.Name = "tabRecipes";
            this.tabRecipes.Size = new System.Drawing.Size(1278, 554);
            this.tabRecipes.Text = "Recipes";
            // 
            // gridRecipes
            //
            this.gridRecipes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridRecipes.Location = new System.Drawing.Point(0, 0);
            this.gridRecipes.MainView = this.viewRecipes;
            this.gridRecipes.MenuManager = this.ribbonControl;
            this.gridRecipes.Name = "gridRecipes";
            this.gridRecipes.Size = new System.Drawing.Size(1278, 554);
            this.gridRecipes.TabIndex = 0;
            this.gridRecipes.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewRecipes});
            // 
            // viewRecipes
            //
            this.viewRecipes.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colRecipePartNumber,
            this.colRecipeName,
            this.colRecipeVersion,
            this.colRecipeOutputQty,
            this.colRecipeOutputUnit,
            this.colRecipeLineCode,
            this.colRecipeStages,
            this.colRecipeLines,
            this.colRecipeQcChecks,
            this.colRecipeActive,
            this.colRecipeModifiedDate});
            this.viewRecipes.GridControl = this.gridRecipes;
            this.viewRecipes.Name = "viewRecipes";
            this.viewRecipes.OptionsBehavior.Editable = false;
            this.viewRecipes.OptionsFind.AlwaysVisible = true;
            this.viewRecipes.OptionsView.ShowGroupPanel = false;
            this.viewRecipes.DoubleClick += new System.EventHandler(this.viewRecipes_DoubleClick);
            // 
            // colRecipePartNumber
            //
            this.colRecipePartNumber.Caption = "Item";
            this.colRecipePartNumber.FieldName = "PartNumber";
            this.colRecipePartNumber.Name = "colRecipePartNumber";
            this.colRecipePartNumber.Visible = true;
            this.colRecipePartNumber.VisibleIndex = 0;
            this.colRecipePartNumber.Width = 110;
            // 
            // colRecipeName
            //
            this.colRecipeName.Caption = "Recipe";
            this.colRecipeName.FieldName = "Name";
            this.colRecipeName.Name = "colRecipeName";
            this.colRecipeName.Visible = true;
            this.colRecipeName.VisibleIndex = 1;
            this.colRecipeName.Width = 240;
            // 
            // colRecipeVersion
            //
            this.colRecipeVersion.Caption = "Version";
            this.colRecipeVersion.FieldName = "Version";
            this.colRecipeVersion.Name = "colRecipeVersion";
            this.colRecipeVersion.Visible = true;
            this.colRecipeVersion.VisibleIndex = 2;
            this.colRecipeVersion.Width = 55;
            // 
            // colRecipeOutputQty
            //
            this.colRecipeOutputQty.Caption = "Batch size";
            this.colRecipeOutputQty.DisplayFormat.FormatString = "#,##0.##";
            this.colRecipeOutputQty.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colRecipeOutputQty.FieldName = "OutputQty";
            this.colRecipeOutputQty.Name = "colRecipeOutputQty";
            this.colRecipeOutputQty.Visible = true;
            this.colRecipeOutputQty.VisibleIndex = 3;
            this.colRecipeOutputQty.Width = 75;
            // 
            // colRecipeOutputUnit
            //
            this.colRecipeOutputUnit.Caption = "Unit";
            this.colRecipeOutputUnit.FieldName = "OutputUnit";
            this.colRecipeOutputUnit.Name = "colRecipeOutputUnit";
            this.colRecipeOutputUnit.Visible = true;
            this.colRecipeOutputUnit.VisibleIndex = 4;
            this.colRecipeOutputUnit.Width = 50;
            // 
            // colRecipeLineCode
            //
            this.colRecipeLineCode.Caption = "Line";
            this.colRecipeLineCode.FieldName = "LineCode";
            this.colRecipeLineCode.Name = "colRecipeLineCode";
            this.colRecipeLineCode.Visible = true;
            this.colRecipeLineCode.VisibleIndex = 5;
            this.colRecipeLineCode.Width = 55;
            // 
            // colRecipeStages
            //
            this.colRecipeStages.Caption = "Stages";
            this.colRecipeStages.FieldName = "Stages";
            this.colRecipeStages.Name = "colRecipeStages";
            this.colRecipeStages.Visible = true;
            this.colRecipeStages.VisibleIndex = 6;
            this.colRecipeStages.Width = 55;
            // 
            // colRecipeLines
            //
            this.colRecipeLines.Caption = "Lines";
            this.colRecipeLines.FieldName = "Lines";
            this.colRecipeLines.Name = "colRecipeLines";
            this.colRecipeLines.Visible = true;
            this.colRecipeLines.VisibleIndex = 7;
            this.colRecipeLines.Width = 55;
            // 
            // colRecipeQcChecks
            //
            this.colRecipeQcChecks.Caption = "QC checks";
            this.colRecipeQcChecks.FieldName = "QcChecks";
            this.colRecipeQcChecks.Name = "colRecipeQcChecks";
            this.colRecipeQcChecks.Visible = true;
            this.colRecipeQcChecks.VisibleIndex = 8;
            this.colRecipeQcChecks.Width = 65;
            // 
            // colRecipeActive
            //
            this.colRecipeActive.Caption = "Active";
            this.colRecipeActive.FieldName = "Active";
            this.colRecipeActive.Name = "colRecipeActive";
            this.colRecipeActive.Visible = true;
            this.colRecipeActive.VisibleIndex = 9;
            this.colRecipeActive.Width = 55;
            // 
            // colRecipeModifiedDate
            //
            this.colRecipeModifiedDate.Caption = "Last changed";
            this.colRecipeModifiedDate.DisplayFormat.FormatString = "d";
            this.colRecipeModifiedDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.colRecipeModifiedDate.FieldName = "ModifiedDate";
            this.colRecipeModifiedDate.Name = "colRecipeModifiedDate";
            this.colRecipeModifiedDate.Visible = true;
            this.colRecipeModifiedDate.VisibleIndex = 10;
            this.colRecipeModifiedDate.Width = 90;
            // 
            // tabLines
            //
            this.tabLines.Controls.Add(this.gridLines);
            this.tabLines.Name = "tabLines";
            this.tabLines.Size = new System.Drawing.Size(1278, 554);
            this.tabLines.Text = "Plant lines";
            // 
            // gridLines
            //
            this.gridLines.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridLines.Location = new System.Drawing.Point(0, 0);
            this.gridLines.MainView = this.viewLines;
            this.gridLines.MenuManager = this.ribbonControl;
            this.gridLines.Name = "gridLines";
            this.gridLines.Size = new System.Drawing.Size(1278, 554);
            this.gridLines.TabIndex = 0;
            this.gridLines.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewLines});
            // 
            // viewLines
            //
            this.viewLines.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colLineCode,
            this.colLineName,
            this.colLineLineKind,
            this.colLineRatedUnitsPerHour,
            this.colLineCostPerHour,
            this.colLineCrewSize,
            this.colLineWarehouse,
            this.colLineActive});
            this.viewLines.GridControl = this.gridLines;
            this.viewLines.Name = "viewLines";
            this.viewLines.OptionsBehavior.Editable = false;
            this.viewLines.OptionsFind.AlwaysVisible = true;
            this.viewLines.OptionsView.ShowGroupPanel = false;
            this.viewLines.DoubleClick += new System.EventHandler(this.viewLines_DoubleClick);
            // 
            // colLineCode
            //
            this.colLineCode.Caption = "Code";
            this.colLineCode.FieldName = "Code";
            this.colLineCode.Name = "colLineCode";
            this.colLineCode.Visible = true;
            this.colLineCode.VisibleIndex = 0;
            this.colLineCode.Width = 70;
            // 
            // colLineName
            //
            this.colLineName.Caption = "Name";
            this.colLineName.FieldName = "Name";
            this.colLineName.Name = "colLineName";
            this.colLineName.Visible = true;
            this.colLineName.VisibleIndex = 1;
            this.colLineName.Width = 220;
            // 
            // colLineLineKind
            //
            this.colLineLineKind.Caption = "Kind";
            this.colLineLineKind.FieldName = "LineKind";
            this.colLineLineKind.Name = "colLineLineKind";
            this.colLineLineKind.Visible = true;
            this.colLineLineKind.VisibleIndex = 2;
            this.colLineLineKind.Width = 110;
            // 
            // colLineRatedUnitsPerHour
            //
            this.colLineRatedUnitsPerHour.Caption = "Units/hour";
            this.colLineRatedUnitsPerHour.DisplayFormat.FormatString = "#,##0.##";
            this.colLineRatedUnitsPerHour.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colLineRatedUnitsPerHour.FieldName = "RatedUnitsPerHour";
            this.colLineRatedUnitsPerHour.Name = "colLineRatedUnitsPerHour";
            this.colLineRatedUnitsPerHour.Visible = true;
            this.colLineRatedUnitsPerHour.VisibleIndex = 3;
            this.colLineRatedUnitsPerHour.Width = 85;
            // 
            // colLineCostPerHour
            //
            this.colLineCostPerHour.Caption = "Cost/hour";
            this.colLineCostPerHour.DisplayFormat.FormatString = "n2";
            this.colLineCostPerHour.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colLineCostPerHour.FieldName = "CostPerHour";
            this.colLineCostPerHour.Name = "colLineCostPerHour";
            this.colLineCostPerHour.Visible = true;
            this.colLineCostPerHour.VisibleIndex = 4;
            this.colLineCostPerHour.Width = 85;
            // 
            // colLineCrewSize
            //
            this.colLineCrewSize.Caption = "Crew";
            this.colLineCrewSize.FieldName = "CrewSize";
            this.colLineCrewSize.Name = "colLineCrewSize";
            this.colLineCrewSize.Visible = true;
            this.colLineCrewSize.VisibleIndex = 5;
            this.colLineCrewSize.Width = 55;
            // 
            // colLineWarehouse
            //
            this.colLineWarehouse.Caption = "Warehouse";
            this.colLineWarehouse.FieldName = "Warehouse";
            this.colLineWarehouse.Name = "colLineWarehouse";
            this.colLineWarehouse.Visible = true;
            this.colLineWarehouse.VisibleIndex = 6;
            this.colLineWarehouse.Width = 100;
            // 
            // colLineActive
            //
            this.colLineActive.Caption = "Active";
            this.colLineActive.FieldName = "Active";
            this.colLineActive.Name = "colLineActive";
            this.colLineActive.Visible = true;
            this.colLineActive.VisibleIndex = 7;
            this.colLineActive.Width = 55;
            // 
            // frmProductionMain
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1280, 761);
            this.Controls.Add(this.tabMain);
            this.Controls.Add(this.ribbonStatusBar);
            this.Controls.Add(this.ribbonControl);
            this.Name = "frmProductionMain";
            this.Ribbon = this.ribbonControl;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.StatusBar = this.ribbonStatusBar;
            this.Text = "BravaZo";
            this.Load += new System.EventHandler(this.frmProductionMain_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ribbonControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabMain)).EndInit();
            this.tabMain.ResumeLayout(false);
            this.tabOrders.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridOrders)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewOrders)).EndInit();
            this.tabRecipes.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridRecipes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewRecipes)).EndInit();
            this.tabLines.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridLines)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewLines)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private IContainer components;
        private RibbonControl ribbonControl;
        private BarButtonItem bbiNewBatch;
        private BarButtonItem bbiOpen;
        private BarButtonItem bbiNewRecipe;
        private BarButtonItem bbiPlantSetup;
        private BarButtonItem bbiRefresh;
        /// <summary>
        /// Its Checked state becomes the includeFinished argument for every list query.
        /// </summary>
        private BarCheckItem bciShowFinished;
        private BarStaticItem bsiUser;
        /// <summary>
        /// Holds the "count unit" text built at the end of LoadCurrentTab.
        /// </summary>
        private BarStaticItem bsiCount;
        private RibbonPage ribbonPageProduction;
        private RibbonPageGroup rpgBatch;
        private RibbonPageGroup rpgRecipes;
        private RibbonPageGroup rpgSetup;
        private RibbonPageGroup rpgView;
        private RibbonStatusBar ribbonStatusBar;
        /// <summary>
        /// Its SelectedTabPage is compared by reference with the three pages to choose what to load
        /// and what to open.
        /// </summary>
        private DevExpress.XtraTab.XtraTabControl tabMain;
        private DevExpress.XtraTab.XtraTabPage tabOrders;
        private DevExpress.XtraGrid.GridControl gridOrders;
        /// <summary>
        /// Focused rows are read as ProdOrderListItem; a row of any other type gives null and opens
        /// nothing.
        /// </summary>
        private DevExpress.XtraGrid.Views.Grid.GridView viewOrders;
        private DevExpress.XtraGrid.Columns.GridColumn colOrderOrderNumber;
        private DevExpress.XtraGrid.Columns.GridColumn colOrderBatchNumber;
        private DevExpress.XtraGrid.Columns.GridColumn colOrderPartNumber;
        private DevExpress.XtraGrid.Columns.GridColumn colOrderDescription;
        private DevExpress.XtraGrid.Columns.GridColumn colOrderLineCode;
        private DevExpress.XtraGrid.Columns.GridColumn colOrderStatus;
        private DevExpress.XtraGrid.Columns.GridColumn colOrderQcStatus;
        private DevExpress.XtraGrid.Columns.GridColumn colOrderPlannedQty;
        private DevExpress.XtraGrid.Columns.GridColumn colOrderGoodQty;
        private DevExpress.XtraGrid.Columns.GridColumn colOrderRejectQty;
        private DevExpress.XtraGrid.Columns.GridColumn colOrderYieldPct;
        private DevExpress.XtraGrid.Columns.GridColumn colOrderPlannedStart;
        private DevExpress.XtraGrid.Columns.GridColumn colOrderExpiryDate;
        private DevExpress.XtraGrid.Columns.GridColumn colOrderTotalCost;
        private DevExpress.XtraGrid.Columns.GridColumn colOrderWipValue;
        private DevExpress.XtraTab.XtraTabPage tabRecipes;
        private DevExpress.XtraGrid.GridControl gridRecipes;
        private DevExpress.XtraGrid.Views.Grid.GridView viewRecipes;
        private DevExpress.XtraGrid.Columns.GridColumn colRecipePartNumber;
        private DevExpress.XtraGrid.Columns.GridColumn colRecipeName;
        private DevExpress.XtraGrid.Columns.GridColumn colRecipeVersion;
        private DevExpress.XtraGrid.Columns.GridColumn colRecipeOutputQty;
        private DevExpress.XtraGrid.Columns.GridColumn colRecipeOutputUnit;
        private DevExpress.XtraGrid.Columns.GridColumn colRecipeLineCode;
        private DevExpress.XtraGrid.Columns.GridColumn colRecipeStages;
        private DevExpress.XtraGrid.Columns.GridColumn colRecipeLines;
        private DevExpress.XtraGrid.Columns.GridColumn colRecipeQcChecks;
        private DevExpress.XtraGrid.Columns.GridColumn colRecipeActive;
        private DevExpress.XtraGrid.Columns.GridColumn colRecipeModifiedDate;
        private DevExpress.XtraTab.XtraTabPage tabLines;
        private DevExpress.XtraGrid.GridControl gridLines;
        private DevExpress.XtraGrid.Views.Grid.GridView viewLines;
        private DevExpress.XtraGrid.Columns.GridColumn colLineCode;
        private DevExpress.XtraGrid.Columns.GridColumn colLineName;
        private DevExpress.XtraGrid.Columns.GridColumn colLineLineKind;
        private DevExpress.XtraGrid.Columns.GridColumn colLineRatedUnitsPerHour;
        private DevExpress.XtraGrid.Columns.GridColumn colLineCostPerHour;
        private DevExpress.XtraGrid.Columns.GridColumn colLineCrewSize;
        private DevExpress.XtraGrid.Columns.GridColumn colLineWarehouse;
        private DevExpress.XtraGrid.Columns.GridColumn colLineActive;
    }
}
