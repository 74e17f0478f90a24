/*
 * Holds a squad's computed result for one run, with its members' results in Results. It orders
 * against other squad results by effective disqualification count, rounded total penalty, rounded
 * time and then fixed penalty. Id forwards to Squad.Id, so Squad must be set.
 */
using PetaPoco;
using System;
using System.Collections.Generic;
using Agility.Models.Interfaces;
using Newtonsoft.Json;

namespace Agility.Models.Computed
{
    [Serializable]
    [ExplicitColumns]
    // Comparable by value
    public class ComputedSquadResultModel : SquadResultModelBase, IHasId
    {
        [Ignore]
        [JsonIgnore]
        public (int squadDisq, double penalty, double time, int fixPenalty) EqualityKey
        {
            get
            {
                return (EffectiveDisqCount,
                    Math.Round(TotalPenalty, 2),
                    Math.Round(Time, 2),
                    Penalty);
            }
        }

        public override int CompareTo(GenericComputedResultModel other)
        {
            return EqualityKey.CompareTo((other as ComputedSquadResultModel).EqualityKey);
        }

        #region Ignored

        [Ignore] public List<ComputedResultModel> Results { get; set; }

        public long Id { get => Squad.Id; private set => Squad.Id = value; }

        #endregion
    }
}
