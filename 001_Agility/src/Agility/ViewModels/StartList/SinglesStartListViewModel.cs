using System.Collections.Generic;
using Agility.Models.Computed;
using Agility.Network;

namespace Agility.ViewModels.StartList
{
    /// <summary>
    /// Start order of a run of single teams, removed teams included.
    /// </summary>
    class SinglesStartListViewModel : StartListViewModelBase<StartListItemModel>
    {
        public SinglesStartListViewModel(RunViewModel run)
            : base(run)
        { }

        protected override List<StartListItemModel> GrabItems() => Services.Client.GetStartList(_run.Id, true);
    }
}
