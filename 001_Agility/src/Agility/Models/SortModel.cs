using Agility.Models.Interfaces;
using PetaPoco;

namespace Agility.Models
{
    // Represents given team's sort number for given run
    [System.Serializable]
    [TableName("Sorts")]
    public class SortModel : IHasId
    {
        public long TeamId { set; get; }    // Team
        public long RunId { set; get; }     // Run
        /// <summary>
        /// Position of the team in the start order of the run named by RunId.
        /// </summary>
        public long Value { set; get; }     // Sort number
        public bool Removed { set; get; }
        public long Id { set; get; }
    }
}
