/*
 * Holds one team's computed result for a single run and orders it against other such results by a
 * tuple key, so results with equal keys compare as ties. Time reads from Result and Id forwards to
 * Team, so both must be set before comparing or reading the id.
 */
using System;
using Agility.Models.Interfaces;
using Newtonsoft.Json;
using PetaPoco;

namespace Agility.Models.Computed
{
    [Serializable]
    [ExplicitColumns]
    // Comparable by value
    public class ComputedResultModel : GenericSingleResultModel, IHasId
    {
        [Ignore]
        [JsonIgnore]
        public (int disq, double penalty, double time, double fixPenalty) EqualityKey
        {
            get
            {
                // Disqualified maps to 1, so it sorts after every non-disqualified result;
                // rounding makes 12.341 and 12.344 both 12.34.
                return (Disq ? 1 : 0,
                    Math.Round(TotalPenalty, 2), 
                    Math.Round(Time, 2), 
                    Penalty);
            }
        }

        public override int CompareTo(GenericComputedResultModel other)
        {
            // The other result must also be a ComputedResultModel, because the cast is not
            // checked.
            return EqualityKey.CompareTo((other as ComputedResultModel).EqualityKey);
        }

        #region Columns

        [ResultColumn] public string Rating { get; set; }

        public float Time => Result.Time;

        [ResultColumn] public int Points { get; set; }

        #endregion
        #region Ignored
        
        [Ignore] public ResultModel Result { get; set; }

        [JsonIgnore]
        [Ignore]
        public long Id { get => Team.Id; set => Team.Id = value; }

        #endregion
    }
}
