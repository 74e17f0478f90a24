/*
 * Holds a squad's summed result built from its per-run squad results. It orders against other sums
 * by effective disqualification count, then rounded total penalty, then time and fixed penalty.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PetaPoco;

namespace Agility.Models.Computed
{
    [ExplicitColumns]
    // Comparable by value
    public class SquadSumResultModel : SquadResultModelBase
    {
        [Ignore]
        [JsonIgnore]
        public (int effDisq, double penalty, double time, Int32 fixPenalty) EqualityKey
        {
            get
            {
                // Any raw disqualification turns time and fixed penalty into maximum values, so
                // such squads tie on everything after penalty.
                return (EffectiveDisqCount, 
                    Math.Round(TotalPenalty, 2),
                    DisqCount == 0 ? Math.Round(Time, 2) : Double.MaxValue, 
                    DisqCount == 0 ? Penalty : Int32.MaxValue);
            }
        }

        public override int CompareTo(GenericComputedResultModel other)
        {
            return EqualityKey.CompareTo((other as SquadSumResultModel).EqualityKey);
        }

        #region Ignored

        [Ignore] public List<ComputedSquadResultModel> SquadResults { get; set; }

        #endregion
    }
}
