/*
 * Places one team in a start list with its result, sort data and squad member count. For spacing,
 * the handler's full name is the key, and entries whose sort is marked removed are skipped. Id
 * forwards to Team.Id, so Team must be set.
 */
using System;
using Agility.Models.Interfaces;
using Newtonsoft.Json;
using PetaPoco;

namespace Agility.Models.Computed
{
    [Serializable]
    public class StartListItemModel : IHasSort, IHasId, ICanBeSpaced
    {
        public TeamModel Team { get; set; }

        public ResultModel Result { get; set; }

        public SortModel Sort { get; set; }

        public int SquadMemberCount { get; set; }

        public long RealOrder { get; set; }

        #region Ignored

        [Ignore] public long Id { get => Team.Id; private set => Team.Id = value; }

        [Ignore] [JsonIgnore] public string SpacingCondition => Team.HandlerFullName;

        [Ignore] [JsonIgnore] public bool IgnoreForSpacing => Sort.Removed;

        #endregion
    }
}
