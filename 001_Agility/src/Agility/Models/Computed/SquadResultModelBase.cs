/*
 * Base for squad results, adding the squad and its raw and effective disqualification counts.
 */
using PetaPoco;

namespace Agility.Models.Computed
{
    [ExplicitColumns]
    public abstract class SquadResultModelBase : GenericComputedResultModel
    {
        #region Columns

        [ResultColumn] public int DisqCount { get; set; }

        [ResultColumn] public int EffectiveDisqCount { get; set; }

        #endregion
        #region Ignored

        [Ignore] public SquadModel Squad { get; set; }

        #endregion
    }
}
