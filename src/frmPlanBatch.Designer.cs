namespace BravaZo
{
    partial class frmPlanBatch
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblRecipe = new DevExpress.XtraEditors.LabelControl();
            this.slkRecipe = new DevExpress.XtraEditors.SearchLookUpEdit();
            this.slkRecipeView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.lblQty = new DevExpress.XtraEditors.LabelControl();
            this.spnQty = new DevExpress.XtraEditors.SpinEdit();
            this.lblLine = new DevExpress.XtraEditors.LabelControl();
            this.lkLine = new DevExpress.XtraEditors.LookUpEdit();
            this.lblWarehouse = new DevExpress.XtraEditors.LabelControl();
            this.cboWarehouse = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lblStart = new DevExpress.XtraEditors.LabelControl();
            this.dtStart = new DevExpress.XtraEditors.DateEdit();
            this.lblDue = new DevExpress.XtraEditors.LabelControl();
            this.dtDue = new DevExpress.XtraEditors.DateEdit();
            this.lblCustomer = new DevExpress.XtraEditors.LabelControl();
            this.txtCustomer = new DevExpress.XtraEditors.TextEdit();
            this.lblReference = new DevExpress.XtraEditors.LabelControl();
            this.txtReference = new DevExpress.XtraEditors.TextEdit();
            this.lblUnit = new DevExpress.XtraEditors.LabelControl();
            this.lblEstimate = new DevExpress.XtraEditors.LabelControl();
            this.btnCreate = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.slkRecipe.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.slkRecipeView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnQty.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lkLine.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboWarehouse.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtStart.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtDue.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCustomer.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtReference.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lblRecipe
            // 
            this.lblRecipe.Location = new System.Drawing.Point(16, 19);
            this.lblRecipe.Name = "lblRecipe";
            this.lblRecipe.Size = new System.Drawing.Size(130, 13);
            this.lblRecipe.TabIndex = 0;
            this.lblRecipe.Text = "Recipe";
            // 
            // slkRecipe
            // 
            this.slkRecipe.Location = new System.Drawing.Point(150, 16);
            this.slkRecipe.Name = "slkRecipe";
            this.slkRecipe.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.slkRecipe.Properties.DisplayMember = "Name";
            this.slkRecipe.Properties.NullText = "";
            this.slkRecipe.Properties.PopupView = this.slkRecipeView;
            this.slkRecipe.Properties.ValueMember = "Id";
            this.slkRecipe.Size = new System.Drawing.Size(380, 20);
            this.slkRecipe.TabIndex = 0;
            this.slkRecipe.EditValueChanged += new System.EventHandler(this.estimate_Changed);
            // 
            // slkRecipeView
            // 
            this.slkRecipeView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.slkRecipeView.Name = "slkRecipeView";
            this.slkRecipeView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.slkRecipeView.OptionsView.ShowGroupPanel = false;
            // 
            // lblQty
            // 
            this.lblQty.Location = new System.Drawing.Point(16, 49);
            this.lblQty.Name = "lblQty";
            this.lblQty.Size = new System.Drawing.Size(130, 13);
            this.lblQty.TabIndex = 0;
            this.lblQty.Text = "Quantity to make";
            // 
            // spnQty
            // 
            this.spnQty.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spnQty.Location = new System.Drawing.Point(150, 46);
            this.spnQty.Name = "spnQty";
            this.spnQty.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spnQty.Properties.DisplayFormat.FormatString = "#,##0.###";
            this.spnQty.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.spnQty.Properties.IsFloatValue = true;
            this.spnQty.Properties.MaxValue = new decimal(new int[] { 999999999, 0, 0, 0 });
            this.spnQty.Properties.MinValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spnQty.Size = new System.Drawing.Size(120, 20);
            this.spnQty.TabIndex = 1;
            this.spnQty.EditValueChanged += new System.EventHandler(this.estimate_Changed);
            // 
            // lblLine
            // 
            this.lblLine.Location = new System.Drawing.Point(16, 79);
            this.lblLine.Name = "lblLine";
            this.lblLine.Size = new System.Drawing.Size(130, 13);
            this.lblLine.TabIndex = 0;
            this.lblLine.Text = "Plant line";
            // 
            // lkLine
            // 
            this.lkLine.Location = new System.Drawing.Point(150, 76);
            this.lkLine.Name = "lkLine";
            this.lkLine.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lkLine.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
                new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Code", "Code"),
                new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name")});
            this.lkLine.Properties.DisplayMember = "Name";
            this.lkLine.Properties.NullText = "";
            this.lkLine.Properties.ValueMember = "Id";
            this.lkLine.Size = new System.Drawing.Size(380, 20);
            this.lkLine.TabIndex = 2;
            this.lkLine.EditValueChanged += new System.EventHandler(this.estimate_Changed);
            // 
            // lblWarehouse
            // 
            this.lblWarehouse.Location = new System.Drawing.Point(16, 109);
            this.lblWarehouse.Name = "lblWarehouse";
            this.lblWarehouse.Size = new System.Drawing.Size(130, 13);
            this.lblWarehouse.TabIndex = 0;
            this.lblWarehouse.Text = "Output warehouse";
            // 
            // cboWarehouse
            // 
            this.cboWarehouse.Location = new System.Drawing.Point(150, 106);
            this.cboWarehouse.Name = "cboWarehouse";
            this.cboWarehouse.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboWarehouse.Size = new System.Drawing.Size(200, 20);
            this.cboWarehouse.TabIndex = 3;
            // 
            // lblStart
            // 
            this.lblStart.Location = new System.Drawing.Point(16, 139);
            this.lblStart.Name = "lblStart";
            this.lblStart.Size = new System.Drawing.Size(130, 13);
            this.lblStart.TabIndex = 0;
            this.lblStart.Text = "Planned start";
            // 
            // dtStart
            // 
            this.dtStart.EditValue = null;
            this.dtStart.Location = new System.Drawing.Point(150, 136);
            this.dtStart.Name = "dtStart";
            this.dtStart.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dtStart.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dtStart.Properties.CalendarTimeEditing = DevExpress.Utils.DefaultBoolean.True;
            this.dtStart.Properties.DisplayFormat.FormatString = "g";
            this.dtStart.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.dtStart.Properties.EditFormat.FormatString = "g";
            this.dtStart.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.dtStart.Size = new System.Drawing.Size(200, 20);
            this.dtStart.TabIndex = 4;
            this.dtStart.EditValueChanged += new System.EventHandler(this.estimate_Changed);
            // 
            // lblDue
            // 
            this.lblDue.Location = new System.Drawing.Point(16, 169);
            this.lblDue.Name = "lblDue";
            this.lblDue.Size = new System.Drawing.Size(130, 13);
            this.lblDue.TabIndex = 0;
            this.lblDue.Text = "Due date";
            // 
            // dtDue
            // 
            this.dtDue.EditValue = null;
            this.dtDue.Location = new System.Drawing.Point(150, 166);
            this.dtDue.Name = "dtDue";
            this.dtDue.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dtDue.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dtDue.Size = new System.Drawing.Size(200, 20);
            this.dtDue.TabIndex = 5;
            // 
            // lblCustomer
            // 
            this.lblCustomer.Location = new System.Drawing.Point(16, 199);
            this.lblCustomer.Name = "lblCustomer";
            this.lblCustomer.Size = new System.Drawing.Size(130, 13);
            this.lblCustomer.TabIndex = 0;
            this.lblCustomer.Text = "Customer (made to order)";
            // 
            // txtCustomer
            // 
            this.txtCustomer.Location = new System.Drawing.Point(150, 196);
            this.txtCustomer.Name = "txtCustomer";
            this.txtCustomer.Properties.MaxLength = 30;
            this.txtCustomer.Size = new System.Drawing.Size(200, 20);
            this.txtCustomer.TabIndex = 6;
            // 
            // lblReference
            // 
            this.lblReference.Location = new System.Drawing.Point(16, 229);
            this.lblReference.Name = "lblReference";
            this.lblReference.Size = new System.Drawing.Size(130, 13);
            this.lblReference.TabIndex = 0;
            this.lblReference.Text = "Reference";
            // 
            // txtReference
            // 
            this.txtReference.Location = new System.Drawing.Point(150, 226);
            this.txtReference.Name = "txtReference";
            this.txtReference.Properties.MaxLength = 50;
            this.txtReference.Size = new System.Drawing.Size(380, 20);
            this.txtReference.TabIndex = 7;
            // 
            // lblUnit
            // 
            this.lblUnit.Location = new System.Drawing.Point(280, 49);
            this.lblUnit.Name = "lblUnit";
            this.lblUnit.Size = new System.Drawing.Size(200, 13);
            this.lblUnit.TabIndex = 0;
            this.lblUnit.Text = "";
            // 
            // lblEstimate
            // 
            this.lblEstimate.Location = new System.Drawing.Point(16, 262);
            this.lblEstimate.Name = "lblEstimate";
            this.lblEstimate.TabIndex = 0;
            this.lblEstimate.Text = "";
            this.lblEstimate.Appearance.Options.UseTextOptions = true;
            this.lblEstimate.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.lblEstimate.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.lblEstimate.AllowHtmlString = true;
            this.lblEstimate.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lblEstimate.Size = new System.Drawing.Size(520, 104);
            // 
            // btnCreate
            // 
            this.btnCreate.Location = new System.Drawing.Point(340, 388);
            this.btnCreate.Name = "btnCreate";
            this.btnCreate.Size = new System.Drawing.Size(100, 26);
            this.btnCreate.TabIndex = 8;
            this.btnCreate.Text = "Plan batch";
            this.btnCreate.Click += new System.EventHandler(this.btnCreate_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(446, 388);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 26);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // frmPlanBatch
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(560, 430);
            this.Controls.Add(this.lblRecipe);
            this.Controls.Add(this.slkRecipe);
            this.Controls.Add(this.lblQty);
            this.Controls.Add(this.spnQty);
            this.Controls.Add(this.lblLine);
            this.Controls.Add(this.lkLine);
            this.Controls.Add(this.lblWarehouse);
            this.Controls.Add(this.cboWarehouse);
            this.Controls.Add(this.lblStart);
            this.Controls.Add(this.dtStart);
            this.Controls.Add(this.lblDue);
            this.Controls.Add(this.dtDue);
            this.Controls.Add(this.lblCustomer);
            this.Controls.Add(this.txtCustomer);
            this.Controls.Add(this.lblReference);
            this.Controls.Add(this.txtReference);
            this.Controls.Add(this.lblUnit);
            this.Controls.Add(this.lblEstimate);
            this.Controls.Add(this.btnCreate);
            this.Controls.Add(this.btnCancel);
            this.CancelButton = this.btnCancel;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.frmPlanBatch_Load);
            this.Name = "frmPlanBatch";
            this.Text = "Plan a batch";
            ((System.ComponentModel.ISupportInitialize)(this.slkRecipe.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.slkRecipeView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnQty.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lkLine.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboWarehouse.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtStart.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtDue.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCustomer.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtReference.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraEditors.LabelControl lblRecipe;
        private DevExpress.XtraEditors.SearchLookUpEdit slkRecipe;
        private DevExpress.XtraGrid.Views.Grid.GridView slkRecipeView;
        private DevExpress.XtraEditors.LabelControl lblQty;
        private DevExpress.XtraEditors.SpinEdit spnQty;
        private DevExpress.XtraEditors.LabelControl lblLine;
        private DevExpress.XtraEditors.LookUpEdit lkLine;
        private DevExpress.XtraEditors.LabelControl lblWarehouse;
        private DevExpress.XtraEditors.ComboBoxEdit cboWarehouse;
        private DevExpress.XtraEditors.LabelControl lblStart;
        private DevExpress.XtraEditors.DateEdit dtStart;
        private DevExpress.XtraEditors.LabelControl lblDue;
        private DevExpress.XtraEditors.DateEdit dtDue;
        private DevExpress.XtraEditors.LabelControl lblCustomer;
        private DevExpress.XtraEditors.TextEdit txtCustomer;
        private DevExpress.XtraEditors.LabelControl lblReference;
        private DevExpress.XtraEditors.TextEdit txtReference;
        private DevExpress.XtraEditors.LabelControl lblUnit;
        private DevExpress.XtraEditors.LabelControl lblEstimate;
        private DevExpress.XtraEditors.SimpleButton btnCreate;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
    }
}
