/*
 * Abstract base for computed results, holding the penalty, time, speed and disqualification
 * columns shared by single and squad results, plus overall and subgroup rank data. Each subclass
 * defines its own ordering through CompareTo.
 */
using System;
using Newtonsoft.Json;
using PetaPoco;

namespace Agility.Models.Computed
{
    [Serializable]
    [ExplicitColumns]
    public abstract class GenericComputedResultModel : IComparable<GenericComputedResultModel>
    {
        #region Columns

        [ResultColumn]  public int Penalty { get; set; }
        [ResultColumn]  public float TotalPenalty { get; set; }
        [ResultColumn]  public float TimePenalty { get; set; }
        [ResultColumn]  public float Time { get; set; }
        [ResultColumn]  public float Speed { get; set; }

        [ResultColumn]  public bool Disq { get; set; }

        [ResultColumn]  public RankData RankData { get; set; }
        /// <summary>
        /// Rank and DisplayRank read RankData, so it must be assigned first; the same holds for
        /// SubGroupRankData.
        /// </summary>
        [JsonIgnore] [ResultColumn]  public int Rank => RankData.Rank;
        [JsonIgnore] [ResultColumn]  public string DisplayRank => RankData.DisplayRank;

        [ResultColumn]  public RankData SubGroupRankData { get; set; }
        [JsonIgnore] [ResultColumn]  public int SubGroupRank => SubGroupRankData.Rank;
        [JsonIgnore] [ResultColumn]  public string SubGroupDisplayRank => SubGroupRankData.DisplayRank;

        #endregion

        public abstract int CompareTo(GenericComputedResultModel other);
    }
}
