using System.Collections.Generic;
using Agility.Models.Computed;
using Agility.Network;

namespace Agility.ViewModels.StartList
{
    /// <summary>
    /// Start order of a squad run, one entry per squad.
    /// </summary>
    class SquadStartListViewModel : StartListViewModelBase<SquadStartListItemModel>
    {
        public SquadStartListViewModel(RunViewModel run)
            : base(run)
        { }

        protected override List<SquadStartListItemModel> GrabItems() => Services.Client.GetSquadStartList(_run.Id);
    }
}
