/*
 * Lists every squad as a SquadViewModel and opens the new, edit and delete dialogs for them. The
 * constructor subscribes to the event aggregator before its first fetch, and the list is rebuilt
 * from the client on each TeamsChangedEvent. Each refetch replaces Squads with a new collection
 * and raises a change notice instead of editing the old collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Windows;

using Agility.Contracts;
using Agility.Models;
using Agility.Network;
using Agility.Utility;
using Agility.Utility.Messaging;

using Caliburn.Micro;

using Xceed.Wpf.Toolkit;

using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace Agility.ViewModels
{
	[Export(typeof(SquadsViewModel))]
	public class SquadsViewModel : Screen, IHandle<TeamsChangedEvent>, ICloseable, IHasMenu
	{
		public ObservableCollection<SquadViewModel> Squads { get; private set; }
		public SquadViewModel ActiveSquad { get; set; }

		public SquadsViewModel()
		{
			Squads = new ObservableCollection<SquadViewModel>();
			EventAggregationProvider.EventAggregator.Subscribe(this);
			GrabSquads();
		}

		public override string DisplayName
		{
			get { return Properties.Resources.Squads; }
		}

		public List<MenuDefinition> MenuItems
		{
			get {
				return new List<MenuDefinition>();
			}
		}

		private readonly object _grabLock = new object();

		/// <summary>
		/// Refetches run one at a time, so the last one to read also sets the list last.
		/// </summary>
		private void GrabSquads()
		{
			lock (_grabLock) {
				var squads = Services.Client.GetSquads().Select(squad => new SquadViewModel(squad)).ToList();
				Squads = new ObservableCollection<SquadViewModel>(squads);
				NotifyOfPropertyChange(() => Squads);
			}
		}

		public void Handle(TeamsChangedEvent message)
		{
			// While the screen is active, the refetch runs on the calling thread. Otherwise it is
			// queued to the thread pool, so refetches can overlap and GrabSquads takes a lock.
			if (IsActive) {
				GrabSquads();
			}
			else {
				ThreadPool.QueueUserWorkItem(_ => {
					GrabSquads();
				});
			}
		}

		public bool IsCloseable()
		{
			return false;
		}

		public void EditSquad(SquadViewModel squad)
		{
			if (squad != null) {
				WindowManagementProvider.WindowManager.ShowDialog(squad);
			}
		}

		public void NewSquad()
		{
			// A fresh model opens in the same edit dialog that existing squads use.
			var squad = new SquadModel();
			WindowManagementProvider.WindowManager.ShowDialog(new SquadViewModel(squad));
		}

		public void DestroySquad()
		{
			if (ActiveSquad == null) {
				return;
			}

			// Only an explicit No cancels; otherwise Destroy is called on the selected squad.
			var response = MessageBox.Show(Properties.Resources.ReallyDeleteSquad, Properties.Resources.Really, MessageBoxButton.YesNo);
			if (response == MessageBoxResult.No) {
				return;
			}

			ActiveSquad.Destroy();
		}
	}
}
