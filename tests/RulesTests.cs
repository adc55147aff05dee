/*
 * Unit tests for the rule helpers that need no database. They cover which batch status changes
 * ProductionRules permits and how it words a refusal, and what each status allows. They also cover
 * how QC results are judged against recipe checks, how BatchNumbers fills a format and works out
 * expiry, and which recipe faults ProductionStore.ValidateRecipe reports. CanChangeStatus is
 * expected to be true exactly when StatusChangeProblem returns null.
 */
using System;
using System.Collections.Generic;
using BravaZo.Data;
using Xunit;

namespace BravaZo.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// Released and Planned go both ways, as do Running and OnHold; completion comes only from
        /// Running or OnHold, and closing only from Completed.
        /// </summary>
        [Theory]
        [InlineData("Planned", "Released"), InlineData("Released", "Planned"), InlineData("Running", "OnHold"),
         InlineData("OnHold", "Running"), InlineData("Planned", "Cancelled"), InlineData("OnHold", "Cancelled"),
         InlineData("Running", "Completed"), InlineData("OnHold", "Completed"), InlineData("Completed", "Closed")]
        public void AllowedStatusChanges(string from, string to)
        {
            Assert.Null(ProductionRules.StatusChangeProblem(from, to));
            Assert.True(ProductionRules.CanChangeStatus(from, to));
        }

        /// <summary>
        /// A change to the status the batch already has is refused with its own wording rather than
        /// the usual "can't be" sentence.
        /// </summary>
        [Theory]
        [InlineData("Planned", "Closed", "A planned batch can't be closed.")]
        [InlineData("Released", "Completed", "A released batch can't be completed.")]
        [InlineData("Completed", "Cancelled", "A completed batch can't be cancelled.")]
        [InlineData("Closed", "Released", "A closed batch can't be released.")]
        [InlineData("OnHold", "OnHold", "The batch is already on hold.")]
        public void RefusedStatusChangesSaySo(string from, string to, string sentence)
        {
            Assert.Equal(sentence, ProductionRules.StatusChangeProblem(from, to));
            Assert.False(ProductionRules.CanChangeStatus(from, to));
        }

        [Fact]
        public void WhatEachStatusAllows()
        {
            // FindAll keeps the order of ProdOrderStatus.All, so each expected array also fixes
            // that order.
            string[] all = ProdOrderStatus.All;
            Assert.Equal(new[] { "Released", "Running", "Completed" }, Array.FindAll(all, ProductionRules.CanPost));
            Assert.Equal(new[] { "Released", "Running" }, Array.FindAll(all, ProductionRules.CanWorkStages));
            Assert.Equal(new[] { "Running", "OnHold", "Completed" }, Array.FindAll(all, ProductionRules.CanDecideQc));
            // Describe splits the code into lower-case words, and blank input gives an empty
            // string.
            Assert.Equal("on hold", ProductionRules.Describe("OnHold"));
            Assert.Equal("", ProductionRules.Describe(" "));
        }

        [Fact]
        public void QcShortfallsJudgeTheLatestResultOfEachRequiredSample()
        {
            // pH needs two samples, Colour is optional and so ignored, and Weight falls back to
            // one required sample.
            var checks = new List<ProdRecipeQcCheck>
            {
                new ProdRecipeQcCheck { Id = 1, Name = "pH", SamplesPerBatch = 2 },
                new ProdRecipeQcCheck { Id = 2, Name = "Colour", Required = false },
                new ProdRecipeQcCheck { Id = 3, Name = "Weight" }
            };
            DateTime t = new DateTime(2026, 3, 1, 9, 0, 0);
            // Only the latest result per check and sample counts. Sample 1 of pH failed, then
            // passed five minutes later, so it passes. Sample 2 has a pass and a fail at the same
            // time and is expected to count as failed, so a tie goes to the higher Id. Weight has
            // a result only for sample 2, beyond its one required sample, so it scores 0.
            var results = new List<ProdQcResult>
            {
                new ProdQcResult { Id = 1, CheckId = 1, SampleNo = 1, Passed = false, TestedDate = t },
                new ProdQcResult { Id = 2, CheckId = 1, SampleNo = 1, Passed = true, TestedDate = t.AddMinutes(5) },
                new ProdQcResult { Id = 3, CheckId = 1, SampleNo = 2, Passed = true, TestedDate = t },
                new ProdQcResult { Id = 4, CheckId = 1, SampleNo = 2, Passed = false, TestedDate = t },
                new ProdQcResult { Id = 5, CheckId = 3, SampleNo = 2, Passed = true, TestedDate = t }
            };
            Assert.Equal(new[] { "pH: 1 of 2 samples passed", "Weight: 0 of 1 sample passed" },
                ProductionRules.QcShortfalls(checks, results));

            // A same-time pass with the highest Id now decides pH sample 2, and a passing sample 1
            // satisfies Weight, so no shortfall remains.
            results.Add(new ProdQcResult { Id = 6, CheckId = 1, SampleNo = 2, Passed = true, TestedDate = t });
            results.Add(new ProdQcResult { Id = 7, CheckId = 3, SampleNo = 1, Passed = true, TestedDate = t });
            Assert.Empty(ProductionRules.QcShortfalls(checks, results));
        }

        [Fact]
        public void ResultPassesFromTheCheck()
        {
            var passFail = new ProdRecipeQcCheck { PassFailOnly = true };
            var measured = new ProdRecipeQcCheck { MinValue = 2, MaxValue = 5 };
            // A pass/fail check follows the flag and ignores the value. A measured check ignores
            // the flag and tests the value against an inclusive range, so 5 passes while 5.1 and a
            // missing value fail.
            Assert.True(ProductionRules.ResultPasses(passFail, null, true));
            Assert.False(ProductionRules.ResultPasses(passFail, 3, false));
            Assert.True(ProductionRules.ResultPasses(measured, 5, false));
            Assert.False(ProductionRules.ResultPasses(measured, 5.1, true));
            Assert.False(ProductionRules.ResultPasses(measured, null, true));
        }

        [Fact]
        public void BatchNumbersFollowTheFormat()
        {
            var day = new DateTime(2026, 2, 5);
            // The line code is trimmed, {yy} and {ddd} give the two-digit year and three-digit day
            // of year, and {seq} is padded to two digits but widens for 123.
            Assert.Equal("L126036-07", BatchNumbers.Build("{line}{yy}{ddd}-{seq}", " L1 ", day, 7));
            Assert.Equal("2026/02/05-123", BatchNumbers.Build("{yyyy}/{mm}/{dd}-{seq}", null, day, 123));
            // A blank format falls back to year, day of year and a dash-separated sequence.
            Assert.Equal("26036-01", BatchNumbers.Build(" ", null, day, 1));
            // Forty fixed characters plus the sequence exceed the limit, so the result is cut to
            // exactly MaxLength.
            Assert.Equal(BatchNumbers.MaxLength, BatchNumbers.Build(new string('X', 40) + "{seq}", "", day, 1).Length);
            // Expiry keeps only the date part, dropping the 15 hours, and zero shelf-life days
            // means no expiry.
            Assert.Equal(new DateTime(2026, 3, 7), BatchNumbers.Expiry(day.AddHours(15), 30));
            Assert.Null(BatchNumbers.Expiry(day, 0));
        }

        [Fact]
        public void RecipeValidationNamesTheProblem()
        {
            ProductionStore.ValidateRecipe(Recipe());
            // Each case spoils a fresh valid recipe in one way and returns the ArgumentException
            // message, so each assertion isolates one rule.
            string Problem(Action<ProdRecipe> spoil)
            {
                var bad = Recipe();
                spoil(bad);
                return Assert.Throws<ArgumentException>(() => ProductionStore.ValidateRecipe(bad)).Message;
            }
            Assert.Equal("The batch size must be more than 0.", Problem(x => x.OutputQty = 0));
            Assert.Equal("Expected yield must be more than 0 and at most 100%.", Problem(x => x.ExpectedYieldPct = 101));
            Assert.Equal("Stage 1 is listed twice.", Problem(x => x.Stages.Add(new ProdRecipeStage { StageNo = 1, Name = "Again" })));
            Assert.Equal("A line points at stage 9, which the recipe doesn't have.", Problem(x => x.Lines[0].StageNo = 9));
            // The comparison with the recipe's own item ignores surrounding spaces and letter
            // case.
            Assert.Equal("A recipe can't use the item it makes.", Problem(x => x.Lines[0].PartNumber = " biscuit"));
            Assert.Equal("Labour and overhead lines need a description.",
                Problem(x => x.Lines.Add(new ProdRecipeLine { LineType = ProdLineType.Labour, Qty = 1 })));
            Assert.Equal("QC check 'Moisture' has its minimum above its maximum.", Problem(x => x.QcChecks[0].MinValue = 6));
        }

        /// <summary>
        /// The smallest recipe that passes validation: one stage, one material line on that stage
        /// and one measured QC check with a sound range.
        /// </summary>
        private static ProdRecipe Recipe()
        {
            var r = new ProdRecipe { PartNumber = "BISCUIT", Name = "Butter biscuits", OutputQty = 10 };
            r.Stages.Add(new ProdRecipeStage { StageNo = 1, Name = "Mix", StdHours = 1 });
            r.Lines.Add(new ProdRecipeLine { StageNo = 1, LineType = ProdLineType.Material, PartNumber = "FLOUR", Qty = 6 });
            r.QcChecks.Add(new ProdRecipeQcCheck { Name = "Moisture", MinValue = 2, MaxValue = 5 });
            return r;
        }
    }
}
