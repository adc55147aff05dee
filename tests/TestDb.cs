using System;
using System.IO;
using BravaZo.Data;
using MelvinixDataLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BravaZo.Tests
{
    /// <summary>
    /// A fresh database file set up the way the program does it: the suite's connection string
    /// (which brings the sample inventory), the production tables, and a plant line and recipe
    /// for the biscuits the sample items make.
    /// </summary>
    public class TestDb : IDisposable
    {
        public const string User = "tester";
        public readonly ProductionStore Store;
        public readonly int LineId;
        public readonly int RecipeId;
        private readonly string _file = Path.Combine(Path.GetTempPath(), "bravazo-" + Guid.NewGuid().ToString("N") + ".db");

        public TestDb()
        {
            DbConfig.MainConnectionString = "Data Source=" + _file;
            ProductionSchema.Ensure(null);
            Store = new ProductionStore();
            var s = Store.GetSettings();
            s.DefaultWarehouse = "MAIN";
            s.RawMaterialWarehouse = "RAW";
            s.DefaultLabourRate = 12;
            Store.SaveSettings(s);
            LineId = Store.SavePlantLine(new PlantLine { Code = "L1", Name = "Oven line", RatedUnitsPerHour = 100, CostPerHour = 45 });
            RecipeId = Store.SaveRecipe(Recipe(1), User);
        }

        public void Dispose() => File.Delete(_file);

        /// <summary>10 kg of biscuits: two stages of 1 h and 2 h, five lines and two QC checks.</summary>
        public ProdRecipe Recipe(int version)
        {
            var r = new ProdRecipe { PartNumber = "BISCUIT", Name = "Butter biscuits", Version = version, OutputQty = 10,
                                     OutputUnit = "kg", ShelfLifeDays = 30, DefaultLineId = LineId };
            r.Stages.Add(new ProdRecipeStage { StageNo = 1, Name = "Mix", StdHours = 1 });
            r.Stages.Add(new ProdRecipeStage { StageNo = 2, Name = "Bake", StdHours = 2 });
            r.Lines.Add(new ProdRecipeLine { StageNo = 1, LineType = ProdLineType.Material, PartNumber = "FLOUR", Qty = 6, Unit = "kg" });
            r.Lines.Add(new ProdRecipeLine { StageNo = 1, LineType = ProdLineType.Material, PartNumber = "BUTTER", Qty = 3, Unit = "kg", LotTracked = true });
            r.Lines.Add(new ProdRecipeLine { StageNo = 2, LineType = ProdLineType.Packaging, PartNumber = "BOX", Qty = 1 });
            r.Lines.Add(new ProdRecipeLine { LineType = ProdLineType.Labour, Description = "Mixing crew", Qty = 2, Unit = "h", UnitCost = 15 });
            r.Lines.Add(new ProdRecipeLine { LineType = ProdLineType.ByProduct, PartNumber = "CRUMBS", Qty = 0.5, UnitCost = 0.5 });
            r.QcChecks.Add(new ProdRecipeQcCheck { Name = "Moisture", Unit = "%", MinValue = 2, MaxValue = 5, SamplesPerBatch = 2 });
            r.QcChecks.Add(new ProdRecipeQcCheck { Name = "Colour", PassFailOnly = true, Required = false });
            return r;
        }

        /// <summary>A planned batch of 20 kg (twice the recipe) starting today at 08:00.</summary>
        public int PlanBatch(double qty = 20) =>
            Store.CreateBatch(new NewBatch { RecipeId = RecipeId, Qty = qty, PlannedStart = DateTime.Today.AddHours(8) }, User);

        /// <summary>A batch released and running: its first stage started.</summary>
        public int RunningBatch()
        {
            int id = PlanBatch();
            Store.ChangeStatus(id, ProdOrderStatus.Released, User);
            Store.StartStage(id, 1, User);
            return id;
        }

        public ProdOrderLine Line(int orderId, string lineType) =>
            Store.GetOrder(orderId).Lines.Find(l => l.LineType == lineType);

        public ProdPostResult Issue(int orderId, string part, double qty, bool allowNegative = false, string lot = null)
        {
            var line = Store.GetOrder(orderId).Lines.Find(l => l.PartNumber == part);
            return Store.Post(new ProdPosting { OrderId = orderId, OrderLineId = line.Id, TransType = "Issue", Qty = qty,
                                                LotNumber = lot ?? "LOT1", AllowNegativeStock = allowNegative }, User);
        }
    }
}
