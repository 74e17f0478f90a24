/*
 * Adds the team that a single-team computed result belongs to.
 */
using System;
using PetaPoco;

namespace Agility.Models.Computed
{
    [Serializable]
    [ExplicitColumns]
    public abstract class GenericSingleResultModel : GenericComputedResultModel
    {
        #region Ignored

        [Ignore] public TeamModel Team { get; set; }

        #endregion
    }
}
