/*
 * Defines the data model for batch production: a batch-number and expiry helper, fixed string
 * lists of statuses, line types, transaction types and downtime categories, and plain model
 * classes for settings, plant lines, shifts, recipes, orders, postings, quality results, downtime
 * and list rows. Statuses and types are stored as plain strings and compared by exact ordinal
 * match, so values must come from these constants. Recipes and orders own child lists that are
 * created empty and never replaced. Costing, yield, work in progress, shift hours and downtime
 * minutes are computed on every read from the stored fields rather than saved.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Transactions;

namespace BravaZo.Data
{
    // ============================================================
    //  Vocabularies
    // ============================================================
    public static class BatchNumbers
    {
        /// <summary>Maximum length of a batch number.</summary>
        public const int MaxLength = 30;

        /// <summary>
        ///   Build a batch number from a format like "{line}{yy}{ddd}-{seq}".
        ///   Tokens: {line} line code, {yyyy} {yy} {mm} {dd} {ddd} production date,
        ///   {seq} the day's running sequence for that line.
        /// </summary>
        public static string Build(string format, string lineCode, DateTime productionDate, int sequence)
        {
            // An empty or whitespace format falls back to the same default that
            // ProdSettings.BatchFormat starts with, so a blank setting still gives a usable
            // number.
            if (string.IsNullOrWhiteSpace(format)) format = "{line}{yy}{ddd}-{seq}";
            var sb = new StringBuilder(format);
            // A null line code becomes empty, so the {line} token simply disappears instead of
            // throwing. Tokens that are not in this list stay in the text unchanged.
            sb.Replace("{line}", (lineCode ?? "").Trim());
            // Invariant culture keeps the digits and calendar the same whatever the user's
            // regional settings are.
            sb.Replace("{yyyy}", productionDate.ToString("yyyy", System.Globalization.CultureInfo.InvariantCulture));
            sb.Replace("{yy}", productionDate.ToString("yy", System.Globalization.CultureInfo.InvariantCulture));
            sb.Replace("{mm}", productionDate.ToString("MM", System.Globalization.CultureInfo.InvariantCulture));
            sb.Replace("{dd}", productionDate.ToString("dd", System.Globalization.CultureInfo.InvariantCulture));
            // {ddd} is the day of the year padded to three digits, so day 36 becomes "036". It is
            // not a day of the month; {dd} gives that.
            sb.Replace("{ddd}", productionDate.DayOfYear.ToString("000", System.Globalization.CultureInfo.InvariantCulture));
            // The sequence is padded to at least two digits: 7 becomes "07", while 123 stays "123"
            // and makes the number one character longer.
            sb.Replace("{seq}", sequence.ToString("00", System.Globalization.CultureInfo.InvariantCulture));
            // The result is trimmed and then cut to the first MaxLength characters. A long format
            // therefore loses its tail, including a {seq} placed at the end.
            string s = sb.ToString().Trim();
            return s.Length <= MaxLength ? s : s.Substring(0, MaxLength);
        }

        /// <summary>ProductionDate + shelf life (days). Null when no shelf life is configured.</summary>
        public static DateTime? Expiry(DateTime productionDate, int? shelfLifeDays)
        {
            // A shelf life of zero or less is treated the same as none and gives no expiry date.
            if (!shelfLifeDays.HasValue || shelfLifeDays.Value <= 0) return null;
            // The time of day is dropped first, so expiry falls at midnight. A 30-day shelf life
            // adds exactly 30 calendar days to the production date.
            return productionDate.Date.AddDays(shelfLifeDays.Value);
        }
    }

    /// <summary>
    /// Order statuses are stored as text. Matching is case-sensitive, so "running" is not treated
    /// as Running.
    /// </summary>
    public static class ProdOrderStatus
    {
        public const string Planned = "Planned";
        public const string Released = "Released";
        public const string Running = "Running";
        public const string OnHold = "OnHold";
        public const string Completed = "Completed";
        public const string Closed = "Closed";
        public const string Cancelled = "Cancelled";

        /// <summary>
        /// Lists the statuses in declaration order, for pick lists and filters.
        /// </summary>
        public static readonly string[] All = {
            Planned, Released, Running, OnHold, Completed, Closed, Cancelled };

        /// <summary>Still on the floor – can be cancelled or put on hold.</summary>
        public static bool IsOpen(string status)
        {
            // Completed, Closed and Cancelled count as not open. A null or unknown status also
            // returns false.
            return status == Planned || status == Released || status == Running || status == OnHold;
        }
    }

    /// <summary>
    /// Quality status of a batch. A new ProdOrder starts at Pending.
    /// </summary>
    public static class ProdQcStatus
    {
        public const string Pending = "Pending";
        public const string Released = "Released";
        public const string Quarantine = "Quarantine";
        public const string Rejected = "Rejected";

        public static readonly string[] All = { Pending, Released, Quarantine, Rejected };
    }

    /// <summary>
    /// Classifies recipe lines and order lines. Only some kinds refer to stock.
    /// </summary>
    public static class ProdLineType
    {
        public const string Material = "Material";
        public const string Packaging = "Packaging";
        public const string Labour = "Labour";
        public const string Overhead = "Overhead";
        public const string ByProduct = "ByProduct";

        /// <summary>Lines that carry a stock part number.</summary>
        public static bool IsStockItem(string lineType)
        {
            // Labour and Overhead are cost-only lines. Null or unknown types return false.
            return lineType == Material || lineType == Packaging || lineType == ByProduct;
        }

        public static readonly string[] All = { Material, Packaging, Labour, Overhead, ByProduct };
    }

    /// <summary>
    /// Kinds of posting recorded in ProdTransaction.TransType.
    /// </summary>
    public static class ProdTransType
    {
        public const string Issue = "Issue";
        public const string Return = "Return";
        public const string Labour = "Labour";
        public const string Overhead = "Overhead";
        public const string Receipt = "Receipt";
        public const string Reject = "Reject";
        public const string ByProduct = "ByProduct";
        public const string Variance = "Variance";

        public static readonly string[] All = {
            Issue, Return, Labour, Overhead, Receipt, Reject, ByProduct, Variance };
    }

    /// <summary>
    /// Reasons for line downtime. ProdDowntime defaults to the same text as Other.
    /// </summary>
    public static class ProdDowntimeCategory
    {
        public const string Breakdown = "Breakdown";
        public const string Changeover = "Changeover";
        public const string Cleaning = "Cleaning";
        public const string NoMaterial = "NoMaterial";
        public const string NoStaff = "NoStaff";
        public const string Quality = "Quality";
        public const string Planned = "Planned";
        public const string Other = "Other";

        public static readonly string[] All = {
            Breakdown, Changeover, Cleaning, NoMaterial, NoStaff, Quality, Planned, Other };
    }

    // ============================================================
    //  Models
    // ============================================================
    public class ProdSettings
    {
        public string DefaultWarehouse;
        public string RawMaterialWarehouse;
        public double DefaultLabourRate;
        public string WipAccount;
        public string LabourRecoveryAccount;
        public string OverheadRecoveryAccount;
        public string VarianceAccount;
        public string RejectAccount;
        /// <summary>
        /// Order numbers are built from this prefix and the NextOrderNumber counter, which starts
        /// at 1.
        /// </summary>
        public string OrderPrefix = "PB";
        public int NextOrderNumber = 1;
        /// <summary>
        /// Same default format that BatchNumbers.Build falls back to when given a blank format.
        /// </summary>
        public string BatchFormat = "{line}{yy}{ddd}-{seq}";
        public bool RequireQcRelease = true;
    }

    public class PlantLine
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string LineKind { get; set; }
        public double RatedUnitsPerHour { get; set; }
        public double CostPerHour { get; set; }
        public int CrewSize { get; set; }
        public string Warehouse { get; set; }
        public bool Active { get; set; } = true;
        public string Notes { get; set; }
    }

    public class ProdShift
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public bool Active { get; set; } = true;

        /// <summary>Hours in the shift. A shift that runs past midnight is handled too.</summary>
        public double Hours
        {
            get
            {
                // A shift that crosses midnight gives a negative difference, so 24 hours is added:
                // 22:00 to 06:00 gives -16 + 24 = 8.
                double h = (EndTime - StartTime).TotalHours;
                // The comparison includes zero, so a shift whose start equals its end counts as 24
                // hours, not 0.
                return h <= 0 ? h + 24 : h;
            }
        }
    }

    public class ProdRecipe
    {
        public int Id { get; set; }
        public string PartNumber { get; set; }
        public string Name { get; set; }
        public int Version { get; set; } = 1;
        /// <summary>
        /// OutputQty is the batch size that the line quantities refer to. QtyFor divides by it when
        /// scaling to an order.
        /// </summary>
        public double OutputQty { get; set; } = 1;
        public string OutputUnit { get; set; }
        public double ExpectedYieldPct { get; set; } = 100;
        public int? ShelfLifeDays { get; set; }
        public int? DefaultLineId { get; set; }
        public bool Active { get; set; } = true;
        public string Notes { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }

        /// <summary>
        /// The child lists are get-only and start empty, so they are never null. Callers fill them
        /// with Add.
        /// </summary>
        public List<ProdRecipeStage> Stages { get; } = new List<ProdRecipeStage>();
        public List<ProdRecipeLine> Lines { get; } = new List<ProdRecipeLine>();
        public List<ProdRecipeQcCheck> QcChecks { get; } = new List<ProdRecipeQcCheck>();
    }

    public class ProdRecipeStage
    {
        public int Id { get; set; }
        public int RecipeId { get; set; }
        public int StageNo { get; set; }
        public string Name { get; set; }
        public int? LineId { get; set; }
        public double StdHours { get; set; }
        public string Instructions { get; set; }
    }

    public class ProdRecipeLine
    {
        public int Id { get; set; }
        public int RecipeId { get; set; }
        public int? StageNo { get; set; }
        public string LineType { get; set; } = ProdLineType.Material;
        public string PartNumber { get; set; }
        public string Description { get; set; }
        public double Qty { get; set; }
        public string Unit { get; set; }
        public double? UnitCost { get; set; }
        /// <summary>
        /// A percentage, not a fraction: 5 means 5 % extra on top of the scaled quantity.
        /// </summary>
        public double WastePct { get; set; }
        public bool LotTracked { get; set; }
        public int SortOrder { get; set; }

        /// <summary>Quantity needed to make <paramref name="orderQty"/>, scaled from the recipe's output quantity and including waste.</summary>
        public double QtyFor(double orderQty, double recipeOutputQty)
        {
            // An output quantity of zero or less is replaced by 1, which avoids dividing by zero.
            if (recipeOutputQty <= 0) recipeOutputQty = 1;
            // Example: Qty 2 per 10 output, order 50, waste 5 % gives 2 × (50 / 10) × 1.05 = 10.5.
            return Qty * (orderQty / recipeOutputQty) * (1 + WastePct / 100.0);
        }
    }

    public class ProdRecipeQcCheck
    {
        public int Id { get; set; }
        public int RecipeId { get; set; }
        public int? StageNo { get; set; }
        public string Name { get; set; }
        public string Unit { get; set; }
        public double? TargetValue { get; set; }
        public double? MinValue { get; set; }
        public double? MaxValue { get; set; }
        public bool PassFailOnly { get; set; }
        public int SamplesPerBatch { get; set; } = 1;
        public bool Required { get; set; } = true;
        public int SortOrder { get; set; }

        /// <summary>
        /// Both limits are inclusive, and a limit left null means no bound on that side.
        /// TargetValue and PassFailOnly do not take part in this test.
        /// </summary>
        public bool IsInSpec(double value)
        {
            // Written as a negated comparison so that a NaN value fails any limit that is set.
            // With no limits set, every value passes, NaN included.
            if (MinValue.HasValue && !(value >= MinValue.Value)) return false;
            if (MaxValue.HasValue && !(value <= MaxValue.Value)) return false;
            return true;
        }
    }

    public class ProdOrder
    {
        public int Id { get; set; }
        public string OrderNumber { get; set; }
        public string BatchNumber { get; set; }
        public int? RecipeId { get; set; }
        public int? ParentOrderId { get; set; }
        public string PartNumber { get; set; }
        public string Description { get; set; }
        public int? LineId { get; set; }
        public string Warehouse { get; set; }

        public double PlannedQty { get; set; }
        public double GoodQty { get; set; }
        public double RejectQty { get; set; }

        /// <summary>
        /// A new order starts as Planned, and ProdOrderStatus.IsOpen treats that as open.
        /// </summary>
        public string Status { get; set; } = ProdOrderStatus.Planned;
        public int? CurrentStageNo { get; set; }
        public string CustomerNumber { get; set; }
        public string Reference { get; set; }

        public DateTime? PlannedStart { get; set; }
        public DateTime? PlannedEnd { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime? StartedDate { get; set; }
        public DateTime? CompletedDate { get; set; }
        public DateTime? ProductionDate { get; set; }
        public DateTime? ExpiryDate { get; set; }

        // Costing.
        public double MaterialCost { get; set; }
        /// <summary>
        /// These cost totals are stored, not computed here. TotalCost, WipValue and UnitCost derive
        /// from them.
        /// </summary>
        public double PackagingCost { get; set; }
        public double LabourCost { get; set; }
        public double OverheadCost { get; set; }
        public double ByProductCredit { get; set; }
        public double ReceivedValue { get; set; }
        public double VarianceValue { get; set; }

        public string QcStatus { get; set; } = ProdQcStatus.Pending;
        public string QcReleasedBy { get; set; }
        public DateTime? QcReleasedDate { get; set; }

        public string Notes { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public string ClosedBy { get; set; }
        public DateTime? ClosedDate { get; set; }

        /// <summary>Total cost incurred to date.</summary>
        public double TotalCost
        {
            // The by-product credit is subtracted: material 100, packaging 20, labour 30, overhead
            // 10 and credit 5 give 155.
            get { return MaterialCost + PackagingCost + LabourCost + OverheadCost - ByProductCredit; }
        }

        /// <summary>Cost still in WIP: total cost less received and variance values.</summary>
        public double WipValue
        {
            // Continuing the TotalCost example, 155 less received 120 less variance 5 leaves 30
            // still in WIP.
            get { return TotalCost - ReceivedValue - VarianceValue; }
        }

        public double YieldPct
        {
            // Rejected units do not count: 95 good out of 100 planned gives 95. A planned quantity
            // of zero gives 0 instead of dividing by zero.
            get { return PlannedQty > 0 ? (GoodQty / PlannedQty) * 100.0 : 0; }
        }

        public double UnitCost
        {
            // Spreads the whole cost over good units only, so rejects raise the unit cost: 155 /
            // 95 ≈ 1.63. Zero good units gives 0.
            get { return GoodQty > 0 ? TotalCost / GoodQty : 0; }
        }

        public List<ProdOrderStage> Stages { get; } = new List<ProdOrderStage>();
        public List<ProdOrderLine> Lines { get; } = new List<ProdOrderLine>();
    }

    public class ProdOrderStage
    {
        public int Id { get; set; }
        public int OrderId { get; set; }
        public int StageNo { get; set; }
        public string Name { get; set; }
        public int? LineId { get; set; }
        /// <summary>
        /// Stage status is free text defaulting to "Pending". It does not use the ProdOrderStatus
        /// constants.
        /// </summary>
        public string Status { get; set; } = "Pending";
        public double StdHours { get; set; }
        public double ActualHours { get; set; }
        public DateTime? StartedDate { get; set; }
        public string StartedBy { get; set; }
        public DateTime? CompletedDate { get; set; }
        public string CompletedBy { get; set; }
    }

    public class ProdOrderLine
    {
        public int Id { get; set; }
        public int OrderId { get; set; }
        public int? StageNo { get; set; }
        public string LineType { get; set; }
        public string PartNumber { get; set; }
        public string Description { get; set; }
        public string Unit { get; set; }
        public double PlannedQty { get; set; }

        /// <summary>Consumed / produced so far.</summary>
        public double ActualQty { get; set; }

        public double UnitCost { get; set; }
        public bool LotTracked { get; set; }
        public int SortOrder { get; set; }

        /// <summary>Negative for a by-product credit.</summary>
        public double PlannedValue
        {
            // A by-product line is negated so that it reduces planned cost: 10 units at 2 gives
            // -20.
            get { return (LineType == ProdLineType.ByProduct ? -1 : 1) * PlannedQty * UnitCost; }
        }

        /// <summary>
        /// ActualValue is stored separately, while PlannedValue is computed. ValueVariance is
        /// therefore positive when actual cost exceeds the plan.
        /// </summary>
        public double ActualValue { get; set; }
        public double ValueVariance { get { return ActualValue - PlannedValue; } }
        /// <summary>
        /// Positive when more was consumed or produced than planned.
        /// </summary>
        public double QtyVariance { get { return ActualQty - PlannedQty; } }
    }

    public class ProdTransaction
    {
        public int Id { get; set; }
        public int OrderId { get; set; }
        public int? OrderLineId { get; set; }
        public string TransType { get; set; }
        public int? StageNo { get; set; }
        public int? LineId { get; set; }
        public int? ShiftId { get; set; }
        public string PartNumber { get; set; }
        public string LotNumber { get; set; }
        public string Warehouse { get; set; }
        public double Qty { get; set; }
        /// <summary>Cost per unit as posted.</summary>
        public double UnitCost { get; set; }
        /// <summary>
        /// Value is stored next to Qty and UnitCost and is not computed from them here.
        /// </summary>
        public double Value { get; set; }
        /// <summary>
        /// These two flags record separately whether the stock side and the ledger side of the
        /// posting have been made.
        /// </summary>
        public bool StockPosted { get; set; }
        public bool LedgerPosted { get; set; }
        public string Notes { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
    }

    public class ProdQcResult
    {
        public int Id { get; set; }
        public int OrderId { get; set; }
        public int? CheckId { get; set; }
        public string Name { get; set; }
        public int? StageNo { get; set; }
        /// <summary>
        /// Sample numbering starts at 1, matching the default of one sample per batch on
        /// ProdRecipeQcCheck.
        /// </summary>
        public int SampleNo { get; set; } = 1;
        public double? Value { get; set; }
        /// <summary>
        /// Passed is stored as given. It is not derived from Value or from IsInSpec.
        /// </summary>
        public bool Passed { get; set; }
        public string Notes { get; set; }
        public string TestedBy { get; set; }
        public DateTime TestedDate { get; set; }
    }

    public class ProdDowntime
    {
        public int Id { get; set; }
        public int LineId { get; set; }
        public int? OrderId { get; set; }
        public int? ShiftId { get; set; }
        public string Reason { get; set; }
        public string Category { get; set; } = "Other";
        public DateTime StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public string Notes { get; set; }
        public string LoggedBy { get; set; }
        public DateTime LoggedDate { get; set; }

        public double Minutes
        {
            // Open downtime with no EndTime is measured up to the current local time, so the value
            // grows each time it is read. StartTime is compared against DateTime.Now, so it must
            // be in local time.
            get { return ((EndTime ?? DateTime.Now) - StartTime).TotalMinutes; }
        }
    }

    /// <summary>Denormalised row for the production board / order list.</summary>
    public class ProdOrderListItem
    {
        /// <summary>
        /// TotalCost and WipValue on this row are stored copies. Only YieldPct is recomputed, with
        /// the same formula as ProdOrder.YieldPct.
        /// </summary>
        public int Id { get; set; }
        public string OrderNumber { get; set; }
        public string BatchNumber { get; set; }
        public string PartNumber { get; set; }
        public string Description { get; set; }
        public string LineCode { get; set; }
        public string Status { get; set; }
        public string QcStatus { get; set; }
        public double PlannedQty { get; set; }
        public double GoodQty { get; set; }
        public double RejectQty { get; set; }
        public DateTime? PlannedStart { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public double TotalCost { get; set; }
        public double WipValue { get; set; }
        public double YieldPct { get { return PlannedQty > 0 ? (GoodQty / PlannedQty) * 100.0 : 0; } }
    }

    public class ProdRecipeListItem
    {
        public int Id { get; set; }
        public string PartNumber { get; set; }
        public string Name { get; set; }
        public int Version { get; set; }
        public double OutputQty { get; set; }
        public string OutputUnit { get; set; }
        public string LineCode { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// These hold counts of the recipe's stages, lines and checks, not the lists themselves
        /// that ProdRecipe carries.
        /// </summary>
        public int Stages { get; set; }
        public int Lines { get; set; }
        public int QcChecks { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }

}
