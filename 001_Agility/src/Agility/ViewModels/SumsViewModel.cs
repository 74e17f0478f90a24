/*
 * Lists all sums as SumViewModels and forwards new, edit, delete and print to them. The screen
 * subscribes to the event aggregator. On every SumsChangedEvent or RunsChangedEvent it refetches
 * the full list from the client, replaces the collection and raises a change notice. Unlike the
 * squad and team lists, it always refetches on the calling thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;

using Agility.Contracts;
using Agility.Models;
using Agility.Models.Computed;
using Agility.Models.Template;
using Agility.Network;
using Agility.Utility;
using Agility.Utility.Messaging;

using Caliburn.Micro;

using Xceed.Wpf.Toolkit;

using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace Agility.ViewModels
{
	[Export(typeof(SumsViewModel))]
	class SumsViewModel : Screen, IHandle<SumsChangedEvent>, IHandle<RunsChangedEvent>, ICloseable, IHasMenu
	{
		public SumsViewModel()
		{
			EventAggregationProvider.EventAggregator.Subscribe(this);
			Sums = new ObservableCollection<SumViewModel>();
			GrabSums();
		}

		public override string DisplayName
		{
			get { return Properties.Resources.Sums; }
		}

		public List<MenuDefinition> MenuItems
		{
			get {
				return new List<MenuDefinition>();
			}
		}

		public ObservableCollection<SumViewModel> Sums { get; private set; }
		public SumViewModel ActiveSum { get; set; }

		public void Handle(SumsChangedEvent message)
		{
			GrabSums();
		}

		public void Handle(RunsChangedEvent message)
		{
			// A run change triggers the same full refetch, so each SumViewModel is rebuilt from
			// freshly fetched models.
			GrabSums();
		}

		private void GrabSums()
		{
			var sums = Services.Client.GetSums().Select(sum => new SumViewModel(sum)).ToList();
			Sums = new ObservableCollection<SumViewModel>(sums);
			NotifyOfPropertyChange(() => Sums);
		}

		public void NewSum()
		{
			var sum = new SumModel();
			WindowManagementProvider.WindowManager.ShowDialog(new SumViewModel(sum));
		}

		public void EditSum(SumViewModel sum)
		{
			if (sum != null) {
				WindowManagementProvider.WindowManager.ShowDialog(sum);
			}
		}

		public bool IsCloseable()
		{
			return false;
		}

		public void DestroySum()
		{
			if (ActiveSum == null) {
				return;
			}

			// Only No cancels; otherwise Destroy is called on the selected sum.
			var response = MessageBox.Show(Properties.Resources.ReallyDeleteSum, Properties.Resources.Really, MessageBoxButton.YesNo);
			if (response == MessageBoxResult.No) {
				return;
			}

			ActiveSum.Destroy();
		}

		public void PrintSum()
		{
			// Nothing prints without a selection. Otherwise the sum picks the individual or squad
			// template from its own mode.
			if (ActiveSum == null) {
				return;
			}
			ActiveSum.Print();
		}
	}
}
