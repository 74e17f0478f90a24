using Newtonsoft.Json;

namespace Agility.Models.Computed
{
    public class RankData
    {
        public int Rank { get; set; }
        public int SameRankCount { get; set; }
        [JsonIgnore] public int RankTo => Rank + SameRankCount - 1;
        /// <summary>
        /// Rank 3 with SameRankCount 2 gives RankTo 4 and displays "3.-4.".
        /// </summary>
        [JsonIgnore] public string DisplayRank => SameRankCount == 1 ? $"{Rank}." : $"{Rank}.-{RankTo}.";
    }
}
