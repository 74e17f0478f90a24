/*
 * Combines one team's per-run computed results into a summed result. FromResultList builds the sum
 * from the runs, totalling penalties and time and averaging speed over the runs that were not
 * disqualified. Points is filled separately, and its sum is the first element of EqualityKey. The
 * per-run columns read the first and second stored results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PetaPoco;

namespace Agility.Models.Computed
{
    [Serializable]
    [ExplicitColumns]
    // Comparable by value 
    public class SinglesSumResultModel : GenericSingleResultModel
    {
        [Ignore]
        [JsonIgnore]
        public (int points, int disqCount, double penalty, double time, int fixPenalty) EqualityKey
        {
            get
            {
                // Points are negated so that higher totals sort first. With any disqualified run,
                // time and fixed penalty become maximum values, so such teams are separated only
                // by points, disqualification count and penalty.
                return (
                    TotalPoints * -1,
                    DisqCount,
                    Math.Round(TotalPenalty, 2),
                    DisqCount == 0 ? Math.Round(TotalTime, 2) : Double.MaxValue,
                    DisqCount == 0 ? Penalty : Int32.MaxValue);
            }
        }

        public override int CompareTo(GenericComputedResultModel other)
        {
            return EqualityKey.CompareTo((other as SinglesSumResultModel).EqualityKey);
        }

        private List<ComputedResultModel> Results = new List<ComputedResultModel>();

        /// <summary>
        /// Points starts empty, so TotalPoints is 0 and GetPointsAsString returns "" until points
        /// are assigned.
        /// </summary>
        public SinglesSumResultModel()
        {
            Points = new List<int>();
        }

        #region Columns

        /// <summary>
        /// ElementAtOrDefault gives null when that run is missing, so a missing run reads as 0 or
        /// false.
        /// </summary>
        [ResultColumn] public float FirstRunTime => Results.ElementAtOrDefault(0)?.Time ?? 0;
        [ResultColumn] public float SecondRunTime => Results.ElementAtOrDefault(1)?.Time ?? 0;

        [ResultColumn] public float FirstRunPenalty => Results.ElementAtOrDefault(0)?.TotalPenalty ?? 0;
        [ResultColumn] public float SecondRunPenalty => Results.ElementAtOrDefault(1)?.TotalPenalty ?? 0;

        [ResultColumn] public int DisqCount { get; set; }
        [ResultColumn] public bool FirstRunDisq => Results.ElementAtOrDefault(0)?.Disq ?? false;
        [ResultColumn] public bool SecondRunDisq => Results.ElementAtOrDefault(1)?.Disq ?? false;

        [ResultColumn] public float TotalTime { get; set; }
        [ResultColumn] public int TotalPoints => Points.Sum();
        [ResultColumn] public List<int> Points { get; set; }

        #endregion

        public string GetPointsAsString()
        {
            return string.Join(" + ", Points);
        }

        /// <summary>
        /// Needs at least one result, because Team is taken from results[0]. For example, with a
        /// disqualified run at speed 4.0 and a valid run at speed 3.5, the sum gets Speed 3.5 and
        /// DisqCount 1.
        /// </summary>
        public static SinglesSumResultModel FromResultList(IEnumerable<ComputedResultModel> resultsEnumerable)
        {
            var results = resultsEnumerable.ToList();
            var valid = results.Where(r => !r.Disq).ToList();
            var returnValue = new SinglesSumResultModel
            {
                Team = results[0].Team,
                Results = results,
                Speed = valid.Count > 0 ? valid.Sum(r => r.Speed) / valid.Count : 0,
                DisqCount = results.Count(r => r.Disq)
            };
            // Disqualified runs add nothing to the penalty and time totals.
            foreach (var r in valid)
            {
                returnValue.Penalty += r.Penalty;
                returnValue.TotalPenalty += r.TotalPenalty;
                returnValue.TimePenalty += r.TimePenalty;
                returnValue.TotalTime += r.Time;
            }
            return returnValue;
        }
    }
}
