/*
 * Edits one sum, a set of runs whose results are totalled either per team or per squad, as the
 * Squads flag selects. GrabItems loads candidate runs from the client. Items hides runs that are
 * already picked and runs whose own Squads flag differs, so a sum mixes only one kind. Print
 * builds a reloading list template that asks the client to compute totals for this sum's id, and
 * publishes it for display in a browser view.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Agility.Contracts;
using Agility.Models;
using Agility.Models.Computed;
using Agility.Models.Interfaces;
using Agility.Models.Template;
using Agility.Network;
using Agility.Utility;
using Agility.Utility.Messaging;

using Caliburn.Micro;

namespace Agility.ViewModels
{
	class SumViewModel : SelectableChildrenBase<SumModel, RunModel>, IHasId
	{
		public SumViewModel(SumModel model)
			: base(model)
		{ }

		public override string DisplayName
		{
			get {
				return Properties.Resources.EditSum;
			}
			set { }
		}

		public bool Squads
		{
			get { return _model.Squads; }
			set {
				if (value == _model.Squads) {
					return;
				}
				_model.Squads = value;
				// Changing the mode drops picked runs of the other kind. The filter result is
				// copied to a list first, so the removal does not enumerate the collection it is
				// changing. For example, switching to squads keeps only picked runs whose Squads
				// is true.
				SelectedItems.RemoveRange(SelectedItems.Where(s => s.Squads != _model.Squads).ToList());
				NotifyOfPropertyChange(() => Squads);
				NotifyOfPropertyChange(() => Items);
			}
		}

		public override IEnumerable<RunModel> Items
		{
			get {
				// For example, if runs 1, 2 and 3 all match the mode and run 2 is picked, Items
				// yields 1 and 3.
				return _items.Where(r => SelectedItems.All(s => s.Id != r.Id) && r.Squads == _model.Squads);
			}
		}

		public string RunNames
		{
			get { return _model.RunNamesWithPlusSign(); }
		}

		private string RunNamesWithPlusSign
		{
			get { return _model.RunNamesWithPlusSign(); }
		}

		public long Id
		{
			get { return _model.Id; }
			set {
				if (value == _model.Id) {
					return;
				}
				_model.Id = value;
				NotifyOfPropertyChange(() => Id);
			}
		}

		protected override void GrabItems()
		{
			var runs = Services.Client.GetRuns();
			_items = new ObservableCollection<RunModel>(runs);
			NotifyOfPropertyChange(() => Items);
		}

		protected override void RefreshProperties()
		{
			NotifyOfPropertyChange(() => RunNames);
		}

		private void PrintIndividual()
		{
			// The template reloads through this lambda, recomputing from the client by this sum's
			// id cast to int. The picked run ids are passed alongside.
			var template = new ReloadingListTemplateViewModel<SinglesSumResultModel>(() => Services.Client.ComputeSinglesSum((int)Id), false) {
				TitleKey = "Sums",
				Subtitle = RunNamesWithPlusSign,
				RunIds = _model.Runs.Select(r => (int)r.Id).ToList()
			};
			var e = new ShowViewModel(new BrowserViewModel(() => Properties.Resources.sums_template, template));
			EventAggregationProvider.EventAggregator.Publish(e);
		}

		private void PrintSquad()
		{
			var template = new ReloadingListTemplateViewModel<SquadSumResultModel>(() => Services.Client.ComputeSquadSum((int)Id), false) {
				TitleKey = "SquadSums",
				Subtitle = RunNamesWithPlusSign,
				RunIds = _model.Runs.Select(r => (int)r.Id).ToList()
			};
			var e = new ShowViewModel(new BrowserViewModel(() => Properties.Resources.squad_sums_template, template));
			EventAggregationProvider.EventAggregator.Publish(e);
		}

		public void Print()
		{
			// The current mode decides both the compute call and the template resource.
			if (Squads) {
				PrintSquad();
			}
			else {
				PrintIndividual();
			}
		}
	}
}
