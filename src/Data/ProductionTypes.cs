/*
 * The requests and answers that pass between the dialogs and ProductionStore: a batch to plan, a
 * posting, an output booking and what a booking produced; the inventory items offered by the item
 * pickers; the shortage refused by MoveStock; and the booking modes of frmPost.
 */
using System;
using System.Globalization;

namespace BravaZo.Data
{
    /// <summary>What frmPlanBatch asks CreateBatch to plan.</summary>
    public class NewBatch
    {
        public int RecipeId { get; set; }
        public double Qty { get; set; }
        public int? LineId { get; set; }
        public string Warehouse { get; set; }
        public DateTime? PlannedStart { get; set; }
        public DateTime? DueDate { get; set; }
        public string CustomerNumber { get; set; }
        public string Reference { get; set; }
        public int? ParentOrderId { get; set; }
    }

    /// <summary>An issue, return, by-product, labour or overhead booking for Post.</summary>
    public class ProdPosting
    {
        public int OrderId { get; set; }
        public int? OrderLineId { get; set; }
        public string TransType { get; set; }
        public string LineType { get; set; }
        public string PartNumber { get; set; }
        public string Description { get; set; }
        public double Qty { get; set; }
        /// <summary>Null: the line's or the default rate.</summary>
        public double? UnitCost { get; set; }
        public string Warehouse { get; set; }
        public string LotNumber { get; set; }
        public int? ShiftId { get; set; }
        public string Notes { get; set; }
        public bool AllowNegativeStock { get; set; }
    }

    /// <summary>Good and rejected units for BookOutput.</summary>
    public class ProdOutput
    {
        public int OrderId { get; set; }
        public double GoodQty { get; set; }
        public double RejectQty { get; set; }
        public string Warehouse { get; set; }
        public int? ShiftId { get; set; }
        public string Notes { get; set; }
    }

    /// <summary>What a booking wrote: the ledger row, its value, and whether the units wait for QC.</summary>
    public class ProdPostResult
    {
        public int TransactionId { get; set; }
        public double Value { get; set; }
        public bool HeldForQc { get; set; }
    }

    /// <summary>An inventory item for the item pickers, with the cost it is valued at.</summary>
    public class StockItem
    {
        public string PartNumber { get; set; }
        public string Description { get; set; }
        public double Cost { get; set; }
    }

    /// <summary>An issue refused because the warehouse holds less than is being issued.</summary>
    public class ProdStockShortageException : InvalidOperationException
    {
        public string PartNumber { get; }
        public string Warehouse { get; }
        public double OnHand { get; }
        public double Wanted { get; }

        public ProdStockShortageException(string partNumber, string warehouse, double onHand, double wanted)
            : base("Only " + Num(onHand) + " of " + partNumber + " are in stock in " + warehouse + "; "
                   + Num(wanted) + " are being issued.")
        {
            PartNumber = partNumber;
            Warehouse = warehouse;
            OnHand = onHand;
            Wanted = wanted;
        }

        private static string Num(double value) => value.ToString("0.####", CultureInfo.CurrentCulture);
    }

    /// <summary>What frmPost books. Time is the name frmBatch opens labour, overhead and by-product lines with.</summary>
    public enum PostMode
    {
        Issue,
        Return,
        Book,
        Time = Book,
        Unplanned,
        Output
    }
}
