/*
 * Folds joined start-list rows the same way but by squad Id: teams collect in the squad's child
 * list, the item keeps the first row's squad and sort, and a null item flushes the last.
 */
using Agility.Models.Computed;
using Agility.Models;

namespace Agility.Network.Relators
{
    internal class SquadStartListRelator
    {

        public SquadStartListItemModel Current;
        public SquadStartListItemModel MapIt(SquadStartListItemModel item, TeamModel team, SquadModel squad, SortModel sort)
        {
            if (item == null)
            {
                return Current;
            }

            // Only consecutive rows merge, so rows must arrive ordered by squad.
            if (Current != null && Current.Squad.Id == squad.Id)
            {
                Current.Squad.Children.Add(team);
                return null;
            }
            else
            {
                var ret = Current;
                Current = item;
                Current.Squad = squad;
                Current.Squad.Children = new System.Collections.Generic.List<Models.TeamModel>();
                Current.Sort = sort;

                if (team.Id != 0) { Current.Squad.Children.Add(team); }
                return ret;
            }
        }
    }
}
