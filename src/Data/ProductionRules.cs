/*
 * The rules a batch lives by: which status changes are allowed (and the sentence shown when one
 * isn't), when bookings, stage work and QC decisions may be made, and whether the required QC
 * checks have passed. ProductionStore applies them to the locked order row; frmBatch uses them to
 * enable its buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BravaZo.Data
{
    public static class ProductionRules
    {
        /// <summary>The status as a word for a sentence: "OnHold" gives "on hold"; null or blank gives "".</summary>
        public static string Describe(string status)
        {
            if (string.IsNullOrWhiteSpace(status)) return "";
            return status == ProdOrderStatus.OnHold ? "on hold" : status.ToLowerInvariant();
        }

        /// <summary>Null when a batch may move from one status to the other, else a sentence saying why not.</summary>
        public static string StatusChangeProblem(string from, string to)
        {
            string[] allowedFrom;
            switch (to)
            {
                case ProdOrderStatus.Released: allowedFrom = new[] { ProdOrderStatus.Planned }; break;
                case ProdOrderStatus.Planned: allowedFrom = new[] { ProdOrderStatus.Released }; break;
                case ProdOrderStatus.OnHold: allowedFrom = new[] { ProdOrderStatus.Running }; break;
                case ProdOrderStatus.Running: allowedFrom = new[] { ProdOrderStatus.OnHold }; break;
                case ProdOrderStatus.Cancelled:
                    allowedFrom = new[] { ProdOrderStatus.Planned, ProdOrderStatus.Released, ProdOrderStatus.Running, ProdOrderStatus.OnHold };
                    break;
                case ProdOrderStatus.Completed: allowedFrom = new[] { ProdOrderStatus.Running, ProdOrderStatus.OnHold }; break;
                case ProdOrderStatus.Closed: allowedFrom = new[] { ProdOrderStatus.Completed }; break;
                default: return "A batch can't be set to '" + to + "'.";
            }
            if (allowedFrom.Contains(from)) return null;
            string what = Describe(from);
            if (from == to) return "The batch is already " + what + ".";
            string batch = what.Length == 0 ? "This batch" : ("aeiou".IndexOf(what[0]) >= 0 ? "An " : "A ") + what + " batch";
            return batch + " can't be " + Verb(to) + ".";
        }

        private static string Verb(string to)
        {
            switch (to)
            {
                case ProdOrderStatus.Planned: return "set back to planned";
                case ProdOrderStatus.OnHold: return "put on hold";
                case ProdOrderStatus.Running: return "resumed";
                default: return Describe(to);
            }
        }

        public static bool CanChangeStatus(string from, string to) => StatusChangeProblem(from, to) == null;

        /// <summary>Bookings are taken once released; late bookings can still be made until the batch is closed.</summary>
        public static bool CanPost(string status) =>
            status == ProdOrderStatus.Released || status == ProdOrderStatus.Running || status == ProdOrderStatus.Completed;

        /// <summary>Stages can only be worked on a released or running batch.</summary>
        public static bool CanWorkStages(string status) =>
            status == ProdOrderStatus.Released || status == ProdOrderStatus.Running;

        /// <summary>QC decisions can be made once the batch has started.</summary>
        public static bool CanDecideQc(string status) =>
            status == ProdOrderStatus.Running || status == ProdOrderStatus.OnHold || status == ProdOrderStatus.Completed;

        /// <summary>
        /// A line for each required check whose samples 1..SamplesPerBatch have not all passed,
        /// judged on the latest result of each sample, e.g. "pH: 1 of 2 samples passed".
        /// </summary>
        public static List<string> QcShortfalls(IEnumerable<ProdRecipeQcCheck> checks, IEnumerable<ProdQcResult> results)
        {
            var list = new List<string>();
            var all = (results ?? Enumerable.Empty<ProdQcResult>()).ToList();
            foreach (ProdRecipeQcCheck check in checks ?? Enumerable.Empty<ProdRecipeQcCheck>())
            {
                if (!check.Required) continue;
                int samples = Math.Max(1, check.SamplesPerBatch);
                int passed = 0;
                for (int sample = 1; sample <= samples; sample++)
                {
                    ProdQcResult latest = all.Where(r => r.CheckId == check.Id && r.SampleNo == sample)
                        .OrderByDescending(r => r.TestedDate).ThenByDescending(r => r.Id).FirstOrDefault();
                    if (latest != null && latest.Passed) passed++;
                }
                if (passed < samples)
                    list.Add(check.Name + ": " + passed + " of " + samples + (samples == 1 ? " sample" : " samples") + " passed");
            }
            return list;
        }

        /// <summary>A pass/fail-only check passes when ticked; any other passes when a value in spec is given.</summary>
        public static bool ResultPasses(ProdRecipeQcCheck check, double? value, bool passedTicked)
        {
            if (check.PassFailOnly) return passedTicked;
            return value.HasValue && check.IsInSpec(value.Value);
        }
    }
}
