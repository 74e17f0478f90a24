/*
 * Places a squad in a start list with its sort data and real order; Id forwards to Squad.Id, so
 * Squad must be set.
 */
using Agility.Models.Interfaces;
using PetaPoco;

namespace Agility.Models.Computed
{
    public class SquadStartListItemModel : IHasSort, IHasId
    {
        public SquadModel Squad { get; set; }

        public SortModel Sort { get; set; }

        public long RealOrder { get; set; }

        #region Ignored

        [Ignore] public long Id { get => Squad.Id; private set => Squad.Id = value; }

        #endregion
    }
}
