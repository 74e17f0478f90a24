/*
 * Maps one row of the Results table, keyed by Id: one team's time, refusals, mistakes and
 * disqualification in one run.
 */
using System;

using Agility.Models.Interfaces;
using Agility.Utility.Enums;
using PetaPoco;

namespace Agility.Models
{
    [Serializable]
    [TableName("Results")]
    [PrimaryKey("Id")]
    public class ResultModel : IHasId
    {
        public float Time { get; set; }
        public long Refusals { get; set; }
        public long Mistakes { get; set; }
        public long TeamId { get; set; }
        public long RunId { get; set; }
        public bool Disqualified { get; set; }
        public long Id { get; set; }
    }
}
