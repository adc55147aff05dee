/*
 * Shows one production order and lets staff act on it, with every change going through the store
 * and then a full reload. The Load event fetches the plant lines, and LoadBatch then pulls the
 * order, recipe, QC results, downtime, movements and held quantity, refills the grids, and redraws
 * the header, QC panel and button states. Each action either runs a store call through Run, which
 * turns known failures into warnings, sets Changed and reloads, or opens the posting dialog
 * through Book. The cached order, recipe and QC list are shared by the header, the button rules
 * and the QC entry panel, so they must be refreshed before any of these is redrawn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTab;
using BravaZo.Data;

namespace BravaZo
{
	/// <summary>One production order, seen whole: where it's up to, what went into it, the quality checks, the stops, and every
	/// movement booked against it.</summary>
	public class frmBatch : XtraForm
	{
		/// <summary>
		/// Key of the order shown. It is fixed for the form's life, and every store call uses it
		/// rather than the loaded order object.
		/// </summary>
		private readonly int _orderId;
		private readonly ProductionStore _store = new ProductionStore();
		/// <summary>
		/// Replaced on every LoadBatch. Handlers that read it after Run see the reloaded state, not
		/// the state from before the action.
		/// </summary>
		private ProdOrder _order;
		/// <summary>
		/// Null when the order has no recipe id. The QC panel then offers no checks and says so.
		/// </summary>
		private ProdRecipe _recipe;              // the batch's recipe - the QC checks to do
		/// <summary>
		/// The batch's recorded QC results. The QC grid shows this same list, and ShowCheckSpec and
		/// the summary read it to find sample numbers and missing checks.
		/// </summary>
		private List<ProdQcResult> _qc = new List<ProdQcResult>();
		private List<PlantLine> _lines = new List<PlantLine>();
		/// <summary>
		/// Quantity booked as good but not yet in stock. It feeds the header and the wording of the
		/// QC reject question.
		/// </summary>
		private double _heldQty;

		/// <summary>True if anything was changed.</summary>
		public bool Changed { get; private set; }

		/// <summary>
		/// Only stores the id. Nothing is loaded until the Load event, so the form's handle and
		/// owner exist before any message box is shown.
		/// </summary>
		public frmBatch(int orderId)
		{
			InitializeComponent();
			_orderId = orderId;
		}

		/// <summary>
		/// Plant lines load first because ShowHeader looks the order's line up in _lines and the
		/// stage grid's line column displays through riStageLine. If they fail, the batch still
		/// loads, and the line just shows as "none".
		/// </summary>
		private void frmBatch_Load(object sender, EventArgs e)
		{
			try
			{
				_lines = _store.GetPlantLines(true);
				riStageLine.DataSource = _lines;
				dtDownStart.EditValue = DateTime.Now;
			}
			catch (Exception ex)
			{
				ProductionUi.Error(this, "The plant lines could not be loaded.", ex);
			}
			LoadBatch();
		}

		/// <summary>
		/// Rebuilds every view from the store. If the order is gone, it warns and closes the form
		/// before any grid is bound.
		/// </summary>
		private void LoadBatch()
		{
			try
			{
				_order = _store.GetOrder(_orderId);
				if (_order == null)
				{
					ProductionUi.Warn(this, "That batch no longer exists.");
					Close();
					return;
				}
				// Recipe and QC results must be set before ShowQcChecks below, which builds the
				// check list and summary from them.
				_recipe = _order.RecipeId.HasValue ? _store.GetRecipe(_order.RecipeId.Value) : null;
				_qc = _store.GetQcResults(_orderId);

				gridStages.DataSource = _order.Stages;
				gridLines.DataSource = _order.Lines;
				gridQc.DataSource = _qc;
				gridDowntime.DataSource = _store.GetOrderDowntime(_orderId);
				gridMoves.DataSource = _store.GetTransactions(_orderId);
				// Read before ShowHeader and before any confirmation that mentions held units.
				_heldQty = _store.GetHeldQty(_orderId);

				ShowHeader();
				ShowQcChecks();
				// Runs last so the button rules use the freshly loaded status and QC status.
				EnableActions();
			}
			catch (Exception ex)
			{
				ProductionUi.Error(this, "The batch could not be loaded.", ex);
			}
		}

		/// <summary>
		/// Builds the title and a three-line HTML summary for lblDetails, which renders tags. That
		/// is why every free-text value passes through Esc.
		/// </summary>
		private void ShowHeader()
		{
			var o = _order;
			// Resolved from the cached plant lines. A line id that isn't in that list also shows
			// as "none".
			var line = o.LineId.HasValue ? _lines.FirstOrDefault(l => l.Id == o.LineId.Value) : null;
			Text = "Batch " + o.BatchNumber + " (" + o.OrderNumber + ")";
			lblTitle.Text = o.OrderNumber + "   Batch " + o.BatchNumber + "   " + o.PartNumber + "  " + o.Description;

			// Same sum as the footer on the materials grid's planned-cost column, shown here so it
			// is visible without opening that tab.
			double plannedCost = o.Lines.Sum(l => l.PlannedValue);
			lblDetails.Text =
				"<b>Status:</b> " + Esc(ProductionUi.StatusText(o.Status)) + "    <b>QC:</b> " + Esc(o.QcStatus)
				+ "    <b>Line:</b> " + Esc(line == null ? "none" : line.Code + " " + line.Name)
				+ "    <b>Planned:</b> " + o.PlannedQty.ToString("#,##0.##")
				+ "    <b>Good:</b> " + o.GoodQty.ToString("#,##0.##")
				+ "    <b>Rejects:</b> " + o.RejectQty.ToString("#,##0.##")
				+ "    <b>Yield:</b> " + o.YieldPct.ToString("n1") + "%<br>"
				+ (o.StartedDate.HasValue ? "<b>Started:</b> " + Date(o.StartedDate, "g") : "<b>Planned start:</b> " + Date(o.PlannedStart, "g"))
				+ (o.CompletedDate.HasValue ? "    <b>Finished:</b> " + Date(o.CompletedDate, "g") : "    <b>Planned end:</b> " + Date(o.PlannedEnd, "g"))
				+ "    <b>Made:</b> " + Date(o.ProductionDate, "d")
				+ "    <b>Expiry:</b> " + Date(o.ExpiryDate, "d")
				+ "    <b>Warehouse:</b> " + Esc(o.Warehouse ?? "")
				+ (string.IsNullOrWhiteSpace(o.CustomerNumber) ? "" : "    <b>Customer:</b> " + Esc(o.CustomerNumber))
				+ "<br><b>Planned cost:</b> " + plannedCost.ToString("n2")
				+ "    <b>Cost to date:</b> " + o.TotalCost.ToString("n2")
				+ "    <b>Received into stock:</b> " + o.ReceivedValue.ToString("n2")
				+ "    <b>In WIP:</b> " + o.WipValue.ToString("n2")
				+ (o.VarianceValue != 0d ? "    <b>Variance:</b> " + o.VarianceValue.ToString("n2") : "")
				+ (_heldQty > 0d ? "    <b>Waiting for QC:</b> " + _heldQty.ToString("#,##0.##") + " units" : "")
				+ (o.QcReleasedDate.HasValue ? "    <b>QC released:</b> " + Esc(o.QcReleasedBy) + " " + o.QcReleasedDate.Value.ToString("g") : "");
		}

		/// <summary>
		/// Formats an optional date, returning "-" when there is no value. For example, no
		/// completion date yields "Planned end: -" only if the planned end is also empty.
		/// </summary>
		private static string Date(DateTime? d, string fmt)
		{
			return d.HasValue ? d.Value.ToString(fmt) : "-";
		}

		/// <summary>
		/// Swaps angle brackets for lookalike characters so text from the data can't open or close
		/// tags in the HTML label. Null becomes an empty string.
		/// </summary>
		private static string Esc(string s)
		{
			return (s ?? "").Replace("<", "‹").Replace(">", "›");
		}

		/// <summary>
		/// Sets each button from the order's status, mostly by asking ProductionRules which
		/// transitions and bookings it allows. The QC decision buttons also stay off for the
		/// decision already in force.
		/// </summary>
		private void EnableActions()
		{
			string status = _order.Status;
			btnRelease.Enabled = ProductionRules.CanChangeStatus(status, "Released");
			btnUnrelease.Enabled = status == "Released";
			btnHold.Enabled = status == "Running" || status == "OnHold";
			// One button toggles both ways. Its caption must match the target chosen in
			// btnHold_Click.
			btnHold.Text = status == "OnHold" ? "Resume" : "Put on hold";
			btnCancelBatch.Enabled = ProductionRules.CanChangeStatus(status, "Cancelled");

			bool qc = ProductionRules.CanDecideQc(status);
			btnQcRelease.Enabled = qc && _order.QcStatus != "Released";
			btnQcQuarantine.Enabled = qc && _order.QcStatus != "Quarantine";
			btnQcReject.Enabled = qc && _order.QcStatus != "Rejected";

			btnComplete.Enabled = ProductionRules.CanChangeStatus(status, "Completed");
			btnCloseBatch.Enabled = ProductionRules.CanChangeStatus(status, "Closed");

			bool post = ProductionRules.CanPost(status);
			btnIssue.Enabled = post;
			btnReturn.Enabled = post;
			btnBook.Enabled = post;
			btnUnplanned.Enabled = post;
			btnOutput.Enabled = post;

			bool work = ProductionRules.CanWorkStages(status);
			btnStageStart.Enabled = work;
			btnStageFinish.Enabled = work;

			// QC results and new stops can still be added after completion, as well as while the
			// order is open.
			bool qcWork = ProdOrderStatus.IsOpen(status) || status == "Completed";
			btnAddQc.Enabled = qcWork;

			btnAddDown.Enabled = qcWork && _order.LineId.HasValue;
			// Ending an open stop depends only on the batch having a plant line, not on its
			// status.
			btnEndDown.Enabled = _order.LineId.HasValue;
		}

		/// <summary>
		/// Wraps every direct store change. Argument and invalid-operation exceptions carry a
		/// message meant for the user, so they become warnings, and anything else is reported as a
		/// save error. Changed is set only when the action returns, but the batch reloads either
		/// way, so the view never shows a half-applied change. Returns whether the action went
		/// through.
		/// </summary>
		private bool Run(Action action)
		{
			bool done = false;
			try
			{
				action();
				Changed = done = true;
			}
			catch (ArgumentException ex)
			{
				ProductionUi.Warn(this, ex.Message);
			}
			catch (InvalidOperationException ex)
			{
				ProductionUi.Warn(this, ex.Message);
			}
			catch (Exception ex)
			{
				ProductionUi.Error(this, "The change could not be saved.", ex);
			}
			LoadBatch();
			return done;
		}

		/// <summary>
		/// Yes/No question owned by this form. Only Yes counts as consent, so closing the box
		/// cancels.
		/// </summary>
		private bool Confirm(string question)
		{
			return XtraMessageBox.Show(this, question, "BravaZo",
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
		}

		private void btnRelease_Click(object sender, EventArgs e)
		{
			Run(() => _store.ChangeStatus(_orderId, "Released", ProductionUi.CurrentUser));
		}

		private void btnUnrelease_Click(object sender, EventArgs e)
		{
			Run(() => _store.ChangeStatus(_orderId, "Planned", ProductionUi.CurrentUser));
		}

		private void btnHold_Click(object sender, EventArgs e)
		{
			// Reads the status before the change. An OnHold batch goes back to Running, and
			// anything else is put on hold.
			string to = _order.Status == "OnHold" ? "Running" : "OnHold";
			Run(() => _store.ChangeStatus(_orderId, to, ProductionUi.CurrentUser));
		}

		private void btnCancelBatch_Click(object sender, EventArgs e)
		{
			if (Confirm("Cancel batch " + _order.BatchNumber + "? It can't be restarted."))
				Run(() => _store.ChangeStatus(_orderId, "Cancelled", ProductionUi.CurrentUser));
		}

		private void btnComplete_Click(object sender, EventArgs e)
		{
			// Only a warning: unfinished stages don't stop completion, they just add a sentence to
			// the question.
			string notDone = _order.Stages.Any(s => s.Status != "Done") ? " Some stages aren't finished." : "";
			if (Confirm("Complete batch " + _order.BatchNumber + "?" + notDone
				+ " Late bookings can still be made until it is closed."))
				Run(() => _store.ChangeStatus(_orderId, "Completed", ProductionUi.CurrentUser));
		}

		/// <summary>
		/// Warns about leftover WIP before closing. Below half a cent it would print as 0.00, so it
		/// is not mentioned.
		/// </summary>
		private void btnCloseBatch_Click(object sender, EventArgs e)
		{
			double wip = _order.WipValue;
			string warn = Math.Abs(wip) >= 0.005
				? "\n\n" + wip.ToString("n2") + " left in work in progress is booked as the batch's variance."
				: "";
			if (!Confirm("Close batch " + _order.BatchNumber + "? Nothing more can be booked on it." + warn))
				return;
			// Filled in by the closure only if CloseBatch returns. On failure it stays 0 and no
			// result message appears.
			double variance = 0d;
			Run(() => variance = _store.CloseBatch(_orderId, ProductionUi.CurrentUser));
			// Run has already reloaded _order, so a Closed status proves the close took effect. A
			// positive variance means the cost went over plan, for example 12.40 gives "(it cost
			// more than planned)".
			if (_order.Status == "Closed" && Math.Abs(variance) >= 0.005)
				ProductionUi.Info(this, "Batch closed. Variance " + variance.ToString("n2")
					+ (variance > 0 ? " (it cost more than planned)." : " (it cost less than planned)."));
		}

		private void btnRefresh_Click(object sender, EventArgs e)
		{
			LoadBatch();
		}

		private void btnQcRelease_Click(object sender, EventArgs e)
		{
			Run(() => _store.SetQcStatus(_orderId, "Released", ProductionUi.CurrentUser));
		}

		private void btnQcQuarantine_Click(object sender, EventArgs e)
		{
			Run(() => _store.SetQcStatus(_orderId, "Quarantine", ProductionUi.CurrentUser));
		}

		private void btnQcReject_Click(object sender, EventArgs e)
		{
			if (Confirm("Reject batch " + _order.BatchNumber + " at QC?"
				+ (_heldQty > 0 ? " The " + _heldQty.ToString("#,##0.##") + " good units waiting for QC become rejects." : "")))
				Run(() => _store.SetQcStatus(_orderId, "Rejected", ProductionUi.CurrentUser));
		}

		/// <summary>
		/// Returns the stage focused in the grid, or tells the user to pick one and returns null.
		/// Callers must check for null.
		/// </summary>
		private ProdOrderStage FocusedStage()
		{
			var stage = viewStages.GetFocusedRow() as ProdOrderStage;
			if (stage == null)
				ProductionUi.Info(this, "Choose a stage in the list first.");
			return stage;
		}

		private void btnStageStart_Click(object sender, EventArgs e)
		{
			var stage = FocusedStage();
			if (stage != null)
				Run(() => _store.StartStage(_orderId, stage.StageNo, ProductionUi.CurrentUser));
		}

		private void btnStageFinish_Click(object sender, EventArgs e)
		{
			var stage = FocusedStage();
			if (stage != null)
				Run(() => _store.FinishStage(_orderId, stage.StageNo, null, ProductionUi.CurrentUser));
		}

		/// <summary>
		/// Opens the posting dialog for the chosen mode and optional order line. A cancelled dialog
		/// returns without reloading. On OK the batch counts as changed, and a note is shown when
		/// the good units were held for QC rather than stocked.
		/// </summary>
		private void Book(PostMode mode, ProdOrderLine line = null)
		{
			using (var dlg = new frmPost(_store, _order, mode, line))
			{
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return;
				Changed = true;
				if (dlg.Result != null && dlg.Result.HeldForQc)
					ProductionUi.Info(this, "The good units are booked. They go into stock when QC releases the batch.");
			}
			LoadBatch();
		}

		/// <summary>
		/// Same contract as FocusedStage, for the materials and costs grid.
		/// </summary>
		private ProdOrderLine FocusedLine()
		{
			var line = viewLines.GetFocusedRow() as ProdOrderLine;
			if (line == null)
				ProductionUi.Info(this, "Choose a line in the list first.");
			return line;
		}

		/// <summary>
		/// Only these two line types move stock. Every other line type is booked as time or cost.
		/// </summary>
		private static bool IsMaterial(ProdOrderLine l)
		{
			return l.LineType == "Material" || l.LineType == "Packaging";
		}

		private void btnIssue_Click(object sender, EventArgs e)
		{
			var line = FocusedLine();
			if (line == null)
				return;
			if (!IsMaterial(line))
				ProductionUi.Info(this, "Only material and packaging are issued. Use 'Book time / cost' for this line.");
			else
				Book(PostMode.Issue, line);
		}

		private void btnReturn_Click(object sender, EventArgs e)
		{
			var line = FocusedLine();
			if (line == null)
				return;
			if (!IsMaterial(line))
				ProductionUi.Info(this, "Only material and packaging can be returned to stock.");
			else
				Book(PostMode.Return, line);
		}

		/// <summary>
		/// Picks the posting mode from the line type, so one button serves both stock lines and
		/// time or cost lines.
		/// </summary>
		private void btnBook_Click(object sender, EventArgs e)
		{
			var line = FocusedLine();
			if (line != null)
				Book(IsMaterial(line) ? PostMode.Issue : PostMode.Time, line);
		}

		private void viewLines_DoubleClick(object sender, EventArgs e)
		{
			// Goes through the button's enabled state so a double-click can't post when the status
			// forbids it.
			if (btnBook.Enabled && viewLines.GetFocusedRow() is ProdOrderLine)
				btnBook_Click(sender, e);
		}

		private void btnUnplanned_Click(object sender, EventArgs e)
		{
			Book(PostMode.Unplanned);
		}

		private void btnOutput_Click(object sender, EventArgs e)
		{
			Book(PostMode.Output);
		}

		// --- QC ---

		private void ShowQcChecks()
		{
			// Keeps the user's chosen check across reloads if the recipe still has it. Otherwise
			// it falls back to the first check, or to nothing when there are none.
			object keep = cboQcCheck.EditValue;
			cboQcCheck.Properties.Items.Clear();
			if (_recipe != null)
				cboQcCheck.Properties.Items.AddRange(_recipe.QcChecks.Select(c => (object)c.Name).ToArray());
			if (keep != null && cboQcCheck.Properties.Items.Contains(keep))
				cboQcCheck.EditValue = keep;
			else if (cboQcCheck.Properties.Items.Count > 0)
				cboQcCheck.SelectedIndex = 0;

			ShowCheckSpec();

			// With no recipe the shortfall list is empty, but the summary still reports "no QC
			// checks" because that test comes first.
			var shortfalls = _recipe == null ? new List<string>() : ProductionRules.QcShortfalls(_recipe.QcChecks, _qc);
			lblQcSummary.Text = _recipe == null || _recipe.QcChecks.Count == 0
				? "This recipe has no QC checks."
				: shortfalls.Count == 0
					? "All required checks have passed; the batch can be QC released."
					: "Still needed: " + string.Join("; ", shortfalls);
		}

		/// <summary>
		/// Matches the combo text against check names. If two checks share a name, the first in
		/// recipe order is used.
		/// </summary>
		private ProdRecipeQcCheck SelectedCheck()
		{
			string name = cboQcCheck.EditValue as string;
			return _recipe == null ? null : _recipe.QcChecks.FirstOrDefault(c => c.Name == name);
		}

		private void cboQcCheck_SelectedIndexChanged(object sender, EventArgs e)
		{
			ShowCheckSpec();
		}

		/// <summary>
		/// Describes the selected check's spec and switches the inputs: a measured value for ranged
		/// checks, the Passed box for pass/fail ones.
		/// </summary>
		private void ShowCheckSpec()
		{
			var check = SelectedCheck();
			if (check == null)
			{
				lblQcSpec.Text = "";
				return;
			}
			string unit = string.IsNullOrWhiteSpace(check.Unit) ? "" : " " + check.Unit;
			lblQcSpec.Text = check.PassFailOnly
				? "Pass/fail check, " + check.SamplesPerBatch + " sample(s)"
				: "Target " + Num(check.TargetValue) + unit + ", limits " + Num(check.MinValue) + " to " + Num(check.MaxValue) + unit
					+ ", " + check.SamplesPerBatch + " sample(s)";
			spnQcValue.Enabled = !check.PassFailOnly;
			chkQcPassed.Enabled = check.PassFailOnly;

			// The next sample number for this check, so repeats don't need typing.
			int next = _qc.Where(r => r.CheckId == check.Id).Select(r => r.SampleNo).DefaultIfEmpty(0).Max() + 1;
			// Caps the suggestion at the samples the check asks for, and uses at least 1 to match
			// the spinner's minimum. With samples 1 and 2 recorded and 2 required, the next would
			// be 3 and is capped to 2. With none recorded it is 1.
			spnQcSample.Value = Math.Min(next, Math.Max(1, check.SamplesPerBatch));
		}

		private static string Num(double? v)
		{
			return v.HasValue ? v.Value.ToString("#,##0.###") : "-";
		}

		/// <summary>
		/// Builds one result from the entry panel, judges pass or fail with the check's rules, and
		/// saves it through Run.
		/// </summary>
		private void btnAddQc_Click(object sender, EventArgs e)
		{
			var check = SelectedCheck();
			if (check == null)
			{
				ProductionUi.Warn(this, "Choose the check this result is for.");
				return;
			}
			// An empty spinner means no measurement. That is allowed only for pass/fail checks.
			double? value = spnQcValue.EditValue == null ? (double?)null : (double)spnQcValue.Value;
			if (!check.PassFailOnly && value == null)
			{
				ProductionUi.Warn(this, "Enter the measured value.");
				return;
			}
			// Pass or fail is settled here from the check, the value and the tick box. The saved
			// record carries that verdict.
			bool pass = ProductionRules.ResultPasses(check, value, chkQcPassed.Checked);
			var result = new ProdQcResult
			{
				OrderId = _orderId,
				CheckId = check.Id,
				Name = check.Name,
				StageNo = check.StageNo,
				SampleNo = (int)spnQcSample.Value,
				Value = value,
				Passed = pass,
				Notes = txtQcNotes.Text
			};
			// A result the store refuses stays in the entry fields.
			if (!Run(() => _store.AddQcResult(result, ProductionUi.CurrentUser)))
				return;
			// Clears the entry fields so the next sample starts blank. The sample number was
			// already advanced by the reload inside Run.
			spnQcValue.EditValue = null;
			chkQcPassed.Checked = false;
			txtQcNotes.Text = "";
			if (!pass)
				ProductionUi.Warn(this, check.Name + " sample " + result.SampleNo + " is out of spec.");
		}

		// --- Downtime ---

		private void btnAddDown_Click(object sender, EventArgs e)
		{
			// Stops are logged against the batch's plant line, so a batch without one can't take
			// any.
			if (_order.LineId == null)
			{
				ProductionUi.Warn(this, "This batch has no plant line, so stops can't be logged against it.");
				return;
			}
			string category = cboDownCategory.EditValue as string;
			if (string.IsNullOrEmpty(category))
			{
				ProductionUi.Warn(this, "Choose why the line stopped.");
				return;
			}
			var stop = new ProdDowntime
			{
				LineId = _order.LineId.Value,
				OrderId = _orderId,
				Category = category,
				Reason = txtDownReason.Text,
				StartTime = dtDownStart.EditValue as DateTime? ?? DateTime.Now,
				EndTime = dtDownEnd.EditValue as DateTime?
			};
			if (!Run(() => _store.LogDowntime(stop, ProductionUi.CurrentUser)))
				return;
			txtDownReason.Text = "";
			// Resets the start to now for the next stop.
			dtDownStart.EditValue = DateTime.Now;
			dtDownEnd.EditValue = null;
		}

		/// <summary>
		/// Closes the focused stop at the current time. The end-date box is not used, and stops
		/// that already have an end time are refused.
		/// </summary>
		private void btnEndDown_Click(object sender, EventArgs e)
		{
			var stop = viewDowntime.GetFocusedRow() as ProdDowntime;
			if (stop == null || stop.EndTime != null)
			{
				ProductionUi.Info(this, "Choose a stop that is still open (no 'Running again' time).");
				return;
			}
			Run(() => _store.EndDowntime(stop.Id, DateTime.Now));
		}

		// --- Layout ---

		private IContainer components;
		private XtraTabControl tabBatch;
		private XtraTabPage tabStages;
		private XtraTabPage tabLines;
		private XtraTabPage tabQc;
		private XtraTabPage tabDowntime;
		private XtraTabPage tabMoves;
		private RepositoryItemLookUpEdit riStageLine;
		private GridControl gridStages;
		private GridView viewStages;
		private GridColumn colStagesStageNo;
		private GridColumn colStagesName;
		private GridColumn colStagesLineId;
		private GridColumn colStagesStatus;
		private GridColumn colStagesStdHours;
		private GridColumn colStagesActualHours;
		private GridColumn colStagesStartedDate;
		private GridColumn colStagesStartedBy;
		private GridColumn colStagesCompletedDate;
		private GridColumn colStagesCompletedBy;
		private PanelControl panelStageButtons;
		private SimpleButton btnStageStart;
		private SimpleButton btnStageFinish;
		private GridControl gridLines;
		private GridView viewLines;
		private GridColumn colLinesLineType;
		private GridColumn colLinesStageNo;
		private GridColumn colLinesPartNumber;
		private GridColumn colLinesDescription;
		private GridColumn colLinesUnit;
		private GridColumn colLinesPlannedQty;
		private GridColumn colLinesActualQty;
		private GridColumn colLinesQtyVariance;
		private GridColumn colLinesUnitCost;
		private GridColumn colLinesPlannedValue;
		private GridColumn colLinesActualValue;
		private GridColumn colLinesValueVariance;
		private PanelControl panelLineButtons;
		private SimpleButton btnIssue;
		private SimpleButton btnReturn;
		private SimpleButton btnBook;
		private SimpleButton btnUnplanned;
		private SimpleButton btnOutput;
		private GridControl gridQc;
		private GridView viewQc;
		private GridColumn colQcName;
		private GridColumn colQcSampleNo;
		private GridColumn colQcValue;
		private GridColumn colQcPassed;
		private GridColumn colQcTestedBy;
		private GridColumn colQcTestedDate;
		private GridColumn colQcNotes;
		private PanelControl panelQcEntry;
		private LabelControl lblQcCheck;
		private ComboBoxEdit cboQcCheck;
		private LabelControl lblQcSample;
		private SpinEdit spnQcSample;
		private LabelControl lblQcValue;
		private SpinEdit spnQcValue;
		private CheckEdit chkQcPassed;
		private LabelControl lblQcNotes;
		private TextEdit txtQcNotes;
		private SimpleButton btnAddQc;
		private LabelControl lblQcSpec;
		private LabelControl lblQcSummary;
		private GridControl gridDowntime;
		private GridView viewDowntime;
		private GridColumn colDowntimeCategory;
		private GridColumn colDowntimeReason;
		private GridColumn colDowntimeStartTime;
		private GridColumn colDowntimeEndTime;
		private GridColumn colDowntimeMinutes;
		private GridColumn colDowntimeLoggedBy;
		private PanelControl panelDownEntry;
		private ComboBoxEdit cboDownCategory;
		private LabelControl lblDownReason;
		private TextEdit txtDownReason;
		private LabelControl lblDownStart;
		private DateEdit dtDownStart;
		private LabelControl lblDownEnd;
		private DateEdit dtDownEnd;
		private SimpleButton btnAddDown;
		private SimpleButton btnEndDown;
		private GridControl gridMoves;
		private GridView viewMoves;
		private GridColumn colMovesCreatedDate;
		private GridColumn colMovesTransType;
		private GridColumn colMovesPartNumber;
		private GridColumn colMovesLotNumber;
		private GridColumn colMovesWarehouse;
		private GridColumn colMovesQty;
		private GridColumn colMovesUnitCost;
		private GridColumn colMovesValue;
		private GridColumn colMovesStockPosted;
		private GridColumn colMovesLedgerPosted;
		private GridColumn colMovesCreatedBy;
		private PanelControl panelActions;
		private SimpleButton btnRelease;
		private SimpleButton btnUnrelease;
		private SimpleButton btnHold;
		private SimpleButton btnCancelBatch;
		private SimpleButton btnQcRelease;
		private SimpleButton btnQcQuarantine;
		private SimpleButton btnQcReject;
		private SimpleButton btnComplete;
		private SimpleButton btnCloseBatch;
		private SimpleButton btnRefresh;
		private PanelControl panelHeader;
		private LabelControl lblTitle;
		private LabelControl lblDetails;

		/// <summary>
		/// Disposes designer components along with the form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Makes a grid column visible with its caption, bound field, position and width, then
		/// returns it.
		/// </summary>
		private static GridColumn Column(GridColumn col, string caption, string field, string name, int index, int width)
		{
			col.Caption = caption;
			col.FieldName = field;
			col.Name = name;
			col.Visible = true;
			col.VisibleIndex = index;
			col.Width = width;
			return col;
		}

		/// <summary>
		/// Sets a grid column's display format string and kind.
		/// </summary>
		private static void Format(GridColumn col, string format, FormatType type)
		{
			col.DisplayFormat.FormatString = format;
			col.DisplayFormat.FormatType = type;
		}

		/// <summary>
		/// Positions and sizes a control. A null text leaves the control's existing text in place.
		/// </summary>
		private static void Place(Control c, string name, int x, int y, int w, int h, int tabIndex, string text)
		{
			c.Name = name;
			c.Location = new Point(x, y);
			c.Size = new Size(w, h);
			c.TabIndex = tabIndex;
			if (text != null)
				c.Text = text;
		}

		/// <summary>
		/// Docks a borderless panel to the top. Panels added later dock above earlier ones, which
		/// decides their order on screen.
		/// </summary>
		private static void TopPanel(PanelControl panel, string name, int width, int height)
		{
			panel.BorderStyle = BorderStyles.NoBorder;
			panel.Dock = DockStyle.Top;
			panel.Location = new Point(0, 0);
			panel.Name = name;
			panel.Size = new Size(width, height);
			panel.TabIndex = 0;
		}

		/// <summary>
		/// Binds a view as the grid's main view and makes it read-only with no group panel. All
		/// changes go through the buttons, never through cell edits.
		/// </summary>
		private static void SetUpGrid(GridControl grid, GridView view, string gridName, string viewName)
		{
			grid.Dock = DockStyle.Fill;
			grid.Location = new Point(0, 0);
			grid.MainView = view;
			grid.Name = gridName;
			grid.Size = new Size(798, 375);
			grid.TabIndex = 0;
			grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { view });
			view.GridControl = grid;
			view.Name = viewName;
			view.OptionsBehavior.Editable = false;
			view.OptionsView.ShowGroupPanel = false;
		}

		/// <summary>
		/// Date-and-time picker that starts empty and shows and edits in the general short format.
		/// </summary>
		private static void SetUpDateEdit(DateEdit edit)
		{
			edit.EditValue = null;
			edit.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
			edit.Properties.CalendarTimeProperties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
			edit.Properties.CalendarTimeEditing = DefaultBoolean.True;
			edit.Properties.DisplayFormat.FormatString = "g";
			edit.Properties.DisplayFormat.FormatType = FormatType.DateTime;
			edit.Properties.EditFormat.FormatString = "g";
			edit.Properties.EditFormat.FormatType = FormatType.DateTime;
		}

		private void InitializeComponent()
		{
			tabBatch = new XtraTabControl();
			tabStages = new XtraTabPage();
			tabLines = new XtraTabPage();
			tabQc = new XtraTabPage();
			tabDowntime = new XtraTabPage();
			tabMoves = new XtraTabPage();
			riStageLine = new RepositoryItemLookUpEdit();
			gridStages = new GridControl();
			viewStages = new GridView();
			colStagesStageNo = new GridColumn();
			colStagesName = new GridColumn();
			colStagesLineId = new GridColumn();
			colStagesStatus = new GridColumn();
			colStagesStdHours = new GridColumn();
			colStagesActualHours = new GridColumn();
			colStagesStartedDate = new GridColumn();
			colStagesStartedBy = new GridColumn();
			colStagesCompletedDate = new GridColumn();
			colStagesCompletedBy = new GridColumn();
			panelStageButtons = new PanelControl();
			btnStageStart = new SimpleButton();
			btnStageFinish = new SimpleButton();
			gridLines = new GridControl();
			viewLines = new GridView();
			colLinesLineType = new GridColumn();
			colLinesStageNo = new GridColumn();
			colLinesPartNumber = new GridColumn();
			colLinesDescription = new GridColumn();
			colLinesUnit = new GridColumn();
			colLinesPlannedQty = new GridColumn();
			colLinesActualQty = new GridColumn();
			colLinesQtyVariance = new GridColumn();
			colLinesUnitCost = new GridColumn();
			colLinesPlannedValue = new GridColumn();
			colLinesActualValue = new GridColumn();
			colLinesValueVariance = new GridColumn();
			panelLineButtons = new PanelControl();
			btnIssue = new SimpleButton();
			btnReturn = new SimpleButton();
			btnBook = new SimpleButton();
			btnUnplanned = new SimpleButton();
			btnOutput = new SimpleButton();
			gridQc = new GridControl();
			viewQc = new GridView();
			colQcName = new GridColumn();
			colQcSampleNo = new GridColumn();
			colQcValue = new GridColumn();
			colQcPassed = new GridColumn();
			colQcTestedBy = new GridColumn();
			colQcTestedDate = new GridColumn();
			colQcNotes = new GridColumn();
			panelQcEntry = new PanelControl();
			lblQcCheck = new LabelControl();
			cboQcCheck = new ComboBoxEdit();
			lblQcSample = new LabelControl();
			spnQcSample = new SpinEdit();
			lblQcValue = new LabelControl();
			spnQcValue = new SpinEdit();
			chkQcPassed = new CheckEdit();
			lblQcNotes = new LabelControl();
			txtQcNotes = new TextEdit();
			btnAddQc = new SimpleButton();
			lblQcSpec = new LabelControl();
			lblQcSummary = new LabelControl();
			gridDowntime = new GridControl();
			viewDowntime = new GridView();
			colDowntimeCategory = new GridColumn();
			colDowntimeReason = new GridColumn();
			colDowntimeStartTime = new GridColumn();
			colDowntimeEndTime = new GridColumn();
			colDowntimeMinutes = new GridColumn();
			colDowntimeLoggedBy = new GridColumn();
			panelDownEntry = new PanelControl();
			cboDownCategory = new ComboBoxEdit();
			lblDownReason = new LabelControl();
			txtDownReason = new TextEdit();
			lblDownStart = new LabelControl();
			dtDownStart = new DateEdit();
			lblDownEnd = new LabelControl();
			dtDownEnd = new DateEdit();
			btnAddDown = new SimpleButton();
			btnEndDown = new SimpleButton();
			gridMoves = new GridControl();
			viewMoves = new GridView();
			colMovesCreatedDate = new GridColumn();
			colMovesTransType = new GridColumn();
			colMovesPartNumber = new GridColumn();
			colMovesLotNumber = new GridColumn();
			colMovesWarehouse = new GridColumn();
			colMovesQty = new GridColumn();
			colMovesUnitCost = new GridColumn();
			colMovesValue = new GridColumn();
			colMovesStockPosted = new GridColumn();
			colMovesLedgerPosted = new GridColumn();
			colMovesCreatedBy = new GridColumn();
			panelActions = new PanelControl();
			btnRelease = new SimpleButton();
			btnUnrelease = new SimpleButton();
			btnHold = new SimpleButton();
			btnCancelBatch = new SimpleButton();
			btnQcRelease = new SimpleButton();
			btnQcQuarantine = new SimpleButton();
			btnQcReject = new SimpleButton();
			btnComplete = new SimpleButton();
			btnCloseBatch = new SimpleButton();
			btnRefresh = new SimpleButton();
			panelHeader = new PanelControl();
			lblTitle = new LabelControl();
			lblDetails = new LabelControl();
			((ISupportInitialize)tabBatch).BeginInit();
			tabBatch.SuspendLayout();
			tabStages.SuspendLayout();
			tabLines.SuspendLayout();
			tabQc.SuspendLayout();
			tabDowntime.SuspendLayout();
			tabMoves.SuspendLayout();
			((ISupportInitialize)riStageLine).BeginInit();
			((ISupportInitialize)gridStages).BeginInit();
			((ISupportInitialize)viewStages).BeginInit();
			((ISupportInitialize)panelStageButtons).BeginInit();
			panelStageButtons.SuspendLayout();
			((ISupportInitialize)gridLines).BeginInit();
			((ISupportInitialize)viewLines).BeginInit();
			((ISupportInitialize)panelLineButtons).BeginInit();
			panelLineButtons.SuspendLayout();
			((ISupportInitialize)gridQc).BeginInit();
			((ISupportInitialize)viewQc).BeginInit();
			((ISupportInitialize)panelQcEntry).BeginInit();
			panelQcEntry.SuspendLayout();
			((ISupportInitialize)cboQcCheck.Properties).BeginInit();
			((ISupportInitialize)spnQcSample.Properties).BeginInit();
			((ISupportInitialize)spnQcValue.Properties).BeginInit();
			((ISupportInitialize)chkQcPassed.Properties).BeginInit();
			((ISupportInitialize)txtQcNotes.Properties).BeginInit();
			((ISupportInitialize)gridDowntime).BeginInit();
			((ISupportInitialize)viewDowntime).BeginInit();
			((ISupportInitialize)panelDownEntry).BeginInit();
			panelDownEntry.SuspendLayout();
			((ISupportInitialize)cboDownCategory.Properties).BeginInit();
			((ISupportInitialize)txtDownReason.Properties).BeginInit();
			((ISupportInitialize)dtDownStart.Properties).BeginInit();
			((ISupportInitialize)dtDownEnd.Properties).BeginInit();
			((ISupportInitialize)gridMoves).BeginInit();
			((ISupportInitialize)viewMoves).BeginInit();
			((ISupportInitialize)panelActions).BeginInit();
			panelActions.SuspendLayout();
			((ISupportInitialize)panelHeader).BeginInit();
			panelHeader.SuspendLayout();
			SuspendLayout();

			// tabBatch
			tabBatch.Dock = DockStyle.Fill;
			tabBatch.Location = new Point(0, 0);
			tabBatch.Name = "tabBatch";
			tabBatch.SelectedTabPage = tabStages;
			tabBatch.Size = new Size(800, 400);
			tabBatch.TabIndex = 1;
			tabBatch.TabPages.AddRange(new XtraTabPage[] { tabStages, tabLines, tabQc, tabDowntime, tabMoves });

			tabStages.Controls.Add(gridStages);
			tabStages.Controls.Add(panelStageButtons);
			tabStages.Name = "tabStages";
			tabStages.Size = new Size(798, 375);
			tabStages.Text = "Stages";

			tabLines.Controls.Add(gridLines);
			tabLines.Controls.Add(panelLineButtons);
			tabLines.Name = "tabLines";
			tabLines.Size = new Size(798, 375);
			tabLines.Text = "Materials and costs";

			tabQc.Controls.Add(gridQc);
			tabQc.Controls.Add(panelQcEntry);
			tabQc.Name = "tabQc";
			tabQc.Size = new Size(798, 375);
			tabQc.Text = "QC";

			tabDowntime.Controls.Add(gridDowntime);
			tabDowntime.Controls.Add(panelDownEntry);
			tabDowntime.Name = "tabDowntime";
			tabDowntime.Size = new Size(798, 375);
			tabDowntime.Text = "Downtime";

			tabMoves.Controls.Add(gridMoves);
			tabMoves.Name = "tabMoves";
			tabMoves.Size = new Size(798, 375);
			tabMoves.Text = "Movements";

			// riStageLine
			riStageLine.AutoHeight = false;
			riStageLine.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
			riStageLine.Columns.AddRange(new LookUpColumnInfo[] { new LookUpColumnInfo("Code", "Code"), new LookUpColumnInfo("Name", "Name") });
			riStageLine.DisplayMember = "Name";
			riStageLine.Name = "riStageLine";
			riStageLine.NullText = "";
			riStageLine.ValueMember = "Id";

			// gridStages
			SetUpGrid(gridStages, viewStages, "gridStages", "viewStages");
			gridStages.RepositoryItems.AddRange(new RepositoryItem[] { riStageLine });
			viewStages.Columns.AddRange(new GridColumn[] { colStagesStageNo, colStagesName, colStagesLineId, colStagesStatus, colStagesStdHours, colStagesActualHours, colStagesStartedDate, colStagesStartedBy, colStagesCompletedDate, colStagesCompletedBy });
			Column(colStagesStageNo, "Stage", "StageNo", "colStagesStageNo", 0, 55);
			Column(colStagesName, "Name", "Name", "colStagesName", 1, 180);
			Column(colStagesLineId, "Plant line", "LineId", "colStagesLineId", 2, 140);
			colStagesLineId.ColumnEdit = riStageLine;
			Column(colStagesStatus, "Status", "Status", "colStagesStatus", 3, 80);
			Column(colStagesStdHours, "Std hours", "StdHours", "colStagesStdHours", 4, 75);
			Format(colStagesStdHours, "n2", FormatType.Numeric);
			Column(colStagesActualHours, "Actual hours", "ActualHours", "colStagesActualHours", 5, 80);
			Format(colStagesActualHours, "n2", FormatType.Numeric);
			Column(colStagesStartedDate, "Started", "StartedDate", "colStagesStartedDate", 6, 120);
			Format(colStagesStartedDate, "g", FormatType.DateTime);
			Column(colStagesStartedBy, "By", "StartedBy", "colStagesStartedBy", 7, 90);
			Column(colStagesCompletedDate, "Finished", "CompletedDate", "colStagesCompletedDate", 8, 120);
			Format(colStagesCompletedDate, "g", FormatType.DateTime);
			Column(colStagesCompletedBy, "By", "CompletedBy", "colStagesCompletedBy", 9, 90);

			// panelStageButtons
			panelStageButtons.Controls.Add(btnStageStart);
			panelStageButtons.Controls.Add(btnStageFinish);
			TopPanel(panelStageButtons, "panelStageButtons", 1118, 40);
			Place(btnStageStart, "btnStageStart", 8, 7, 120, 26, 0, "Start stage");
			btnStageStart.Click += btnStageStart_Click;
			Place(btnStageFinish, "btnStageFinish", 134, 7, 120, 26, 1, "Finish stage");
			btnStageFinish.Click += btnStageFinish_Click;

			// gridLines
			SetUpGrid(gridLines, viewLines, "gridLines", "viewLines");
			viewLines.Columns.AddRange(new GridColumn[] { colLinesLineType, colLinesStageNo, colLinesPartNumber, colLinesDescription, colLinesUnit, colLinesPlannedQty, colLinesActualQty, colLinesQtyVariance, colLinesUnitCost, colLinesPlannedValue, colLinesActualValue, colLinesValueVariance });
			viewLines.OptionsView.ShowFooter = true;
			viewLines.DoubleClick += viewLines_DoubleClick;
			Column(colLinesLineType, "Type", "LineType", "colLinesLineType", 0, 80);
			Column(colLinesStageNo, "Stage", "StageNo", "colLinesStageNo", 1, 45);
			Column(colLinesPartNumber, "Item", "PartNumber", "colLinesPartNumber", 2, 100);
			Column(colLinesDescription, "Description", "Description", "colLinesDescription", 3, 190);
			Column(colLinesUnit, "Unit", "Unit", "colLinesUnit", 4, 45);
			Column(colLinesPlannedQty, "Planned", "PlannedQty", "colLinesPlannedQty", 5, 80);
			Format(colLinesPlannedQty, "#,##0.###", FormatType.Numeric);
			Column(colLinesActualQty, "Used", "ActualQty", "colLinesActualQty", 6, 80);
			Format(colLinesActualQty, "#,##0.###", FormatType.Numeric);
			Column(colLinesQtyVariance, "Over / (under)", "QtyVariance", "colLinesQtyVariance", 7, 85);
			Format(colLinesQtyVariance, "#,##0.###", FormatType.Numeric);
			Column(colLinesUnitCost, "Unit cost", "UnitCost", "colLinesUnitCost", 8, 75);
			Format(colLinesUnitCost, "#,##0.00##", FormatType.Numeric);
			colLinesPlannedValue.Summary.AddRange(new GridSummaryItem[] { new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "PlannedValue", "{0:n2}") });
			Column(colLinesPlannedValue, "Planned cost", "PlannedValue", "colLinesPlannedValue", 9, 90);
			Format(colLinesPlannedValue, "n2", FormatType.Numeric);
			colLinesActualValue.Summary.AddRange(new GridSummaryItem[] { new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "ActualValue", "{0:n2}") });
			Column(colLinesActualValue, "Cost booked", "ActualValue", "colLinesActualValue", 10, 90);
			Format(colLinesActualValue, "n2", FormatType.Numeric);
			colLinesValueVariance.Summary.AddRange(new GridSummaryItem[] { new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "ValueVariance", "{0:n2}") });
			Column(colLinesValueVariance, "Cost over / (under)", "ValueVariance", "colLinesValueVariance", 11, 110);
			Format(colLinesValueVariance, "n2", FormatType.Numeric);

			// panelLineButtons
			panelLineButtons.Controls.Add(btnIssue);
			panelLineButtons.Controls.Add(btnReturn);
			panelLineButtons.Controls.Add(btnBook);
			panelLineButtons.Controls.Add(btnUnplanned);
			panelLineButtons.Controls.Add(btnOutput);
			TopPanel(panelLineButtons, "panelLineButtons", 1118, 40);
			Place(btnIssue, "btnIssue", 8, 7, 130, 26, 0, "Issue");
			btnIssue.Click += btnIssue_Click;
			Place(btnReturn, "btnReturn", 144, 7, 130, 26, 1, "Return");
			btnReturn.Click += btnReturn_Click;
			Place(btnBook, "btnBook", 280, 7, 130, 26, 2, "Book time / cost");
			btnBook.Click += btnBook_Click;
			Place(btnUnplanned, "btnUnplanned", 416, 7, 130, 26, 3, "Unplanned item");
			btnUnplanned.Click += btnUnplanned_Click;
			Place(btnOutput, "btnOutput", 552, 7, 130, 26, 4, "Book output");
			btnOutput.Click += btnOutput_Click;

			// gridQc
			SetUpGrid(gridQc, viewQc, "gridQc", "viewQc");
			viewQc.Columns.AddRange(new GridColumn[] { colQcName, colQcSampleNo, colQcValue, colQcPassed, colQcTestedBy, colQcTestedDate, colQcNotes });
			Column(colQcName, "Check", "Name", "colQcName", 0, 160);
			Column(colQcSampleNo, "Sample", "SampleNo", "colQcSampleNo", 1, 60);
			Column(colQcValue, "Value", "Value", "colQcValue", 2, 80);
			Format(colQcValue, "#,##0.###", FormatType.Numeric);
			Column(colQcPassed, "Passed", "Passed", "colQcPassed", 3, 60);
			Column(colQcTestedBy, "Tested by", "TestedBy", "colQcTestedBy", 4, 100);
			Column(colQcTestedDate, "Tested", "TestedDate", "colQcTestedDate", 5, 130);
			Format(colQcTestedDate, "g", FormatType.DateTime);
			Column(colQcNotes, "Notes", "Notes", "colQcNotes", 6, 300);

			// panelQcEntry
			panelQcEntry.Controls.Add(lblQcCheck);
			panelQcEntry.Controls.Add(cboQcCheck);
			panelQcEntry.Controls.Add(lblQcSample);
			panelQcEntry.Controls.Add(spnQcSample);
			panelQcEntry.Controls.Add(lblQcValue);
			panelQcEntry.Controls.Add(spnQcValue);
			panelQcEntry.Controls.Add(chkQcPassed);
			panelQcEntry.Controls.Add(lblQcNotes);
			panelQcEntry.Controls.Add(txtQcNotes);
			panelQcEntry.Controls.Add(btnAddQc);
			panelQcEntry.Controls.Add(lblQcSpec);
			panelQcEntry.Controls.Add(lblQcSummary);
			TopPanel(panelQcEntry, "panelQcEntry", 1118, 72);
			Place(lblQcCheck, "lblQcCheck", 8, 13, 40, 13, 0, "Check");
			cboQcCheck.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
			cboQcCheck.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
			Place(cboQcCheck, "cboQcCheck", 52, 10, 200, 20, 0, null);
			cboQcCheck.SelectedIndexChanged += cboQcCheck_SelectedIndexChanged;
			Place(lblQcSample, "lblQcSample", 266, 13, 40, 13, 0, "Sample");
			spnQcSample.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
			spnQcSample.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
			spnQcSample.Properties.DisplayFormat.FormatString = "n0";
			spnQcSample.Properties.DisplayFormat.FormatType = FormatType.Numeric;
			spnQcSample.Properties.IsFloatValue = false;
			spnQcSample.Properties.MaxValue = new decimal(new int[] { 9999, 0, 0, 0 });
			spnQcSample.Properties.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
			Place(spnQcSample, "spnQcSample", 312, 10, 60, 20, 1, null);
			Place(lblQcValue, "lblQcValue", 386, 13, 35, 13, 0, "Value");
			spnQcValue.EditValue = null;
			spnQcValue.Properties.AllowNullInput = DefaultBoolean.True;
			spnQcValue.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
			spnQcValue.Properties.DisplayFormat.FormatString = "#,##0.###";
			spnQcValue.Properties.DisplayFormat.FormatType = FormatType.Numeric;
			spnQcValue.Properties.IsFloatValue = true;
			spnQcValue.Properties.MaxValue = new decimal(new int[] { 999999, 0, 0, 0 });
			spnQcValue.Properties.MinValue = new decimal(new int[] { 999999, 0, 0, -2147483648 });
			Place(spnQcValue, "spnQcValue", 424, 10, 100, 20, 2, null);
			chkQcPassed.Properties.Caption = "Passed";
			Place(chkQcPassed, "chkQcPassed", 536, 10, 70, 20, 3, null);
			Place(lblQcNotes, "lblQcNotes", 616, 13, 35, 13, 0, "Notes");
			txtQcNotes.Properties.MaxLength = 255;
			Place(txtQcNotes, "txtQcNotes", 654, 10, 260, 20, 4, null);
			Place(btnAddQc, "btnAddQc", 924, 7, 110, 26, 5, "Add result");
			btnAddQc.Click += btnAddQc_Click;
			Place(lblQcSpec, "lblQcSpec", 52, 44, 420, 13, 0, "");
			Place(lblQcSummary, "lblQcSummary", 480, 44, 620, 13, 0, "");

			// gridDowntime
			SetUpGrid(gridDowntime, viewDowntime, "gridDowntime", "viewDowntime");
			viewDowntime.Columns.AddRange(new GridColumn[] { colDowntimeCategory, colDowntimeReason, colDowntimeStartTime, colDowntimeEndTime, colDowntimeMinutes, colDowntimeLoggedBy });
			viewDowntime.OptionsView.ShowFooter = true;
			Column(colDowntimeCategory, "Category", "Category", "colDowntimeCategory", 0, 100);
			Column(colDowntimeReason, "Reason", "Reason", "colDowntimeReason", 1, 240);
			Column(colDowntimeStartTime, "Stopped", "StartTime", "colDowntimeStartTime", 2, 130);
			Format(colDowntimeStartTime, "g", FormatType.DateTime);
			Column(colDowntimeEndTime, "Running again", "EndTime", "colDowntimeEndTime", 3, 130);
			Format(colDowntimeEndTime, "g", FormatType.DateTime);
			Column(colDowntimeMinutes, "Minutes", "Minutes", "colDowntimeMinutes", 4, 80);
			Format(colDowntimeMinutes, "n0", FormatType.Numeric);
			Column(colDowntimeLoggedBy, "Logged by", "LoggedBy", "colDowntimeLoggedBy", 5, 100);

			// panelDownEntry
			panelDownEntry.Controls.Add(cboDownCategory);
			panelDownEntry.Controls.Add(lblDownReason);
			panelDownEntry.Controls.Add(txtDownReason);
			panelDownEntry.Controls.Add(lblDownStart);
			panelDownEntry.Controls.Add(dtDownStart);
			panelDownEntry.Controls.Add(lblDownEnd);
			panelDownEntry.Controls.Add(dtDownEnd);
			panelDownEntry.Controls.Add(btnAddDown);
			panelDownEntry.Controls.Add(btnEndDown);
			TopPanel(panelDownEntry, "panelDownEntry", 1118, 40);
			cboDownCategory.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
			cboDownCategory.Properties.Items.AddRange(new object[] { "Breakdown", "Changeover", "Cleaning", "NoMaterial", "NoStaff", "Quality", "Planned", "Other" });
			cboDownCategory.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
			Place(cboDownCategory, "cboDownCategory", 8, 10, 120, 20, 0, null);
			Place(lblDownReason, "lblDownReason", 138, 13, 40, 13, 0, "Reason");
			txtDownReason.Properties.MaxLength = 100;
			Place(txtDownReason, "txtDownReason", 184, 10, 220, 20, 1, null);
			Place(lblDownStart, "lblDownStart", 414, 13, 45, 13, 0, "Stopped");
			SetUpDateEdit(dtDownStart);
			Place(dtDownStart, "dtDownStart", 464, 10, 140, 20, 2, null);
			Place(lblDownEnd, "lblDownEnd", 612, 13, 75, 13, 0, "Running again");
			SetUpDateEdit(dtDownEnd);
			Place(dtDownEnd, "dtDownEnd", 690, 10, 140, 20, 3, null);
			Place(btnAddDown, "btnAddDown", 840, 7, 100, 26, 4, "Log stop");
			btnAddDown.Click += btnAddDown_Click;
			Place(btnEndDown, "btnEndDown", 946, 7, 140, 26, 5, "Line running again");
			btnEndDown.Click += btnEndDown_Click;

			// gridMoves
			SetUpGrid(gridMoves, viewMoves, "gridMoves", "viewMoves");
			viewMoves.Columns.AddRange(new GridColumn[] { colMovesCreatedDate, colMovesTransType, colMovesPartNumber, colMovesLotNumber, colMovesWarehouse, colMovesQty, colMovesUnitCost, colMovesValue, colMovesStockPosted, colMovesLedgerPosted, colMovesCreatedBy });
			Column(colMovesCreatedDate, "Date", "CreatedDate", "colMovesCreatedDate", 0, 130);
			Format(colMovesCreatedDate, "g", FormatType.DateTime);
			Column(colMovesTransType, "Type", "TransType", "colMovesTransType", 1, 80);
			Column(colMovesPartNumber, "Item", "PartNumber", "colMovesPartNumber", 2, 110);
			Column(colMovesLotNumber, "Lot", "LotNumber", "colMovesLotNumber", 3, 100);
			Column(colMovesWarehouse, "Warehouse", "Warehouse", "colMovesWarehouse", 4, 90);
			Column(colMovesQty, "Qty", "Qty", "colMovesQty", 5, 80);
			Format(colMovesQty, "#,##0.###", FormatType.Numeric);
			Column(colMovesUnitCost, "Unit cost", "UnitCost", "colMovesUnitCost", 6, 80);
			Format(colMovesUnitCost, "#,##0.00##", FormatType.Numeric);
			Column(colMovesValue, "Value", "Value", "colMovesValue", 7, 100);
			Format(colMovesValue, "n2", FormatType.Numeric);
			Column(colMovesStockPosted, "In stock", "StockPosted", "colMovesStockPosted", 8, 70);
			Column(colMovesLedgerPosted, "In ledger", "LedgerPosted", "colMovesLedgerPosted", 9, 70);
			Column(colMovesCreatedBy, "By", "CreatedBy", "colMovesCreatedBy", 10, 90);

			// panelActions
			panelActions.Controls.Add(btnRelease);
			panelActions.Controls.Add(btnUnrelease);
			panelActions.Controls.Add(btnHold);
			panelActions.Controls.Add(btnCancelBatch);
			panelActions.Controls.Add(btnQcRelease);
			panelActions.Controls.Add(btnQcQuarantine);
			panelActions.Controls.Add(btnQcReject);
			panelActions.Controls.Add(btnComplete);
			panelActions.Controls.Add(btnCloseBatch);
			panelActions.Controls.Add(btnRefresh);
			TopPanel(panelActions, "panelActions", 1120, 40);
			Place(btnRelease, "btnRelease", 8, 7, 104, 26, 0, "Release");
			btnRelease.Click += btnRelease_Click;
			Place(btnUnrelease, "btnUnrelease", 116, 7, 104, 26, 1, "Back to planned");
			btnUnrelease.Click += btnUnrelease_Click;
			Place(btnHold, "btnHold", 224, 7, 104, 26, 2, "Put on hold");
			btnHold.Click += btnHold_Click;
			Place(btnCancelBatch, "btnCancelBatch", 332, 7, 104, 26, 3, "Cancel batch");
			btnCancelBatch.Click += btnCancelBatch_Click;
			Place(btnQcRelease, "btnQcRelease", 440, 7, 104, 26, 4, "QC release");
			btnQcRelease.Click += btnQcRelease_Click;
			Place(btnQcQuarantine, "btnQcQuarantine", 548, 7, 104, 26, 5, "Quarantine");
			btnQcQuarantine.Click += btnQcQuarantine_Click;
			Place(btnQcReject, "btnQcReject", 656, 7, 104, 26, 6, "QC reject");
			btnQcReject.Click += btnQcReject_Click;
			Place(btnComplete, "btnComplete", 764, 7, 104, 26, 7, "Complete");
			btnComplete.Click += btnComplete_Click;
			Place(btnCloseBatch, "btnCloseBatch", 872, 7, 104, 26, 8, "Close batch");
			btnCloseBatch.Click += btnCloseBatch_Click;
			btnRefresh.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			Place(btnRefresh, "btnRefresh", 1008, 7, 100, 26, 9, "Refresh");
			btnRefresh.Click += btnRefresh_Click;

			// panelHeader
			panelHeader.Controls.Add(lblTitle);
			panelHeader.Controls.Add(lblDetails);
			TopPanel(panelHeader, "panelHeader", 1120, 92);
			lblTitle.Appearance.Font = new Font("Tahoma", 12F, FontStyle.Bold);
			lblTitle.Appearance.Options.UseFont = true;
			Place(lblTitle, "lblTitle", 12, 8, 900, 19, 0, "");
			lblDetails.Location = new Point(12, 34);
			lblDetails.Name = "lblDetails";
			lblDetails.TabIndex = 0;
			lblDetails.Text = "";
			lblDetails.Appearance.Options.UseTextOptions = true;
			lblDetails.Appearance.TextOptions.VAlignment = VertAlignment.Top;
			lblDetails.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
			lblDetails.AllowHtmlString = true;
			lblDetails.AutoSizeMode = LabelAutoSizeMode.None;
			lblDetails.Size = new Size(1090, 52);

			// frmBatch
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(1120, 720);
			Controls.Add(tabBatch);
			Controls.Add(panelActions);
			Controls.Add(panelHeader);
			StartPosition = FormStartPosition.CenterParent;
			Load += frmBatch_Load;
			Name = "frmBatch";
			Text = "Batch";

			((ISupportInitialize)tabBatch).EndInit();
			tabBatch.ResumeLayout(false);
			tabBatch.PerformLayout();
			tabStages.ResumeLayout(false);
			tabStages.PerformLayout();
			tabLines.ResumeLayout(false);
			tabLines.PerformLayout();
			tabQc.ResumeLayout(false);
			tabQc.PerformLayout();
			tabDowntime.ResumeLayout(false);
			tabDowntime.PerformLayout();
			tabMoves.ResumeLayout(false);
			tabMoves.PerformLayout();
			((ISupportInitialize)riStageLine).EndInit();
			((ISupportInitialize)gridStages).EndInit();
			((ISupportInitialize)viewStages).EndInit();
			((ISupportInitialize)panelStageButtons).EndInit();
			panelStageButtons.ResumeLayout(false);
			panelStageButtons.PerformLayout();
			((ISupportInitialize)gridLines).EndInit();
			((ISupportInitialize)viewLines).EndInit();
			((ISupportInitialize)panelLineButtons).EndInit();
			panelLineButtons.ResumeLayout(false);
			panelLineButtons.PerformLayout();
			((ISupportInitialize)gridQc).EndInit();
			((ISupportInitialize)viewQc).EndInit();
			((ISupportInitialize)panelQcEntry).EndInit();
			panelQcEntry.ResumeLayout(false);
			panelQcEntry.PerformLayout();
			((ISupportInitialize)cboQcCheck.Properties).EndInit();
			((ISupportInitialize)spnQcSample.Properties).EndInit();
			((ISupportInitialize)spnQcValue.Properties).EndInit();
			((ISupportInitialize)chkQcPassed.Properties).EndInit();
			((ISupportInitialize)txtQcNotes.Properties).EndInit();
			((ISupportInitialize)gridDowntime).EndInit();
			((ISupportInitialize)viewDowntime).EndInit();
			((ISupportInitialize)panelDownEntry).EndInit();
			panelDownEntry.ResumeLayout(false);
			panelDownEntry.PerformLayout();
			((ISupportInitialize)cboDownCategory.Properties).EndInit();
			((ISupportInitialize)txtDownReason.Properties).EndInit();
			((ISupportInitialize)dtDownStart.Properties).EndInit();
			((ISupportInitialize)dtDownEnd.Properties).EndInit();
			((ISupportInitialize)gridMoves).EndInit();
			((ISupportInitialize)viewMoves).EndInit();
			((ISupportInitialize)panelActions).EndInit();
			panelActions.ResumeLayout(false);
			panelActions.PerformLayout();
			((ISupportInitialize)panelHeader).EndInit();
			panelHeader.ResumeLayout(false);
			panelHeader.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
