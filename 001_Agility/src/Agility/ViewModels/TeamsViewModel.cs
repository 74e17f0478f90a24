/*
 * Manages the team list screen. It shows every team, opens the edit dialog, and runs bulk actions
 * through the client: presence per day, start numbers, CSV import and printouts. The list is
 * refetched on each TeamsChangedEvent, on the thread pool when the screen is inactive. ActiveDay
 * selects the competition day that the presence actions apply to. It is also copied into a static
 * on TeamViewModel and announced with a CurrentDayChangedEvent. Printouts are published as
 * ShowViewModel events that carry a browser view holding a template.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;

using Agility.Contracts;
using Agility.Models;
using Agility.Models.Template;
using Agility.Network;
using Agility.Utility;
using Agility.Utility.Messaging;

using Caliburn.Micro;

using CsvHelper;

using Xceed.Wpf.Toolkit;

using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace Agility.ViewModels
{
	public class TeamsViewModel : Screen, IHandle<TeamsChangedEvent>, ICloseable, IHasMenu
	{
	    private int _activeDay;

	    public TeamsViewModel()
		{
			EventAggregationProvider.EventAggregator.Subscribe(this);
			Teams = new ObservableCollection<TeamViewModel>();
			// Teams are fetched before Days is built. The day count comes from the competition
			// params, so 3 days give Days 1, 2 and 3.
			GrabTeams();
			Days = new BindableCollection<int>();
			var days = Services.Client.GetParams().Days;
			for (var day = 0; day < days; day++) {
			    Days.Add(day + 1);
			}

			// Going through the setter publishes the first CurrentDayChangedEvent and sets
			// TeamViewModel.CurrentDay, so the screen starts on day 1 rather than 0.
			ActiveDay = 1;
		}

		public override string DisplayName
		{
			get { return Properties.Resources.Teams; }
		}

		public List<MenuDefinition> MenuItems
		{
			get
			{
				// The menu is built fresh on each read. Its single Teams entry holds the import,
				// start number, participant list and statistics actions.
				return new List<MenuDefinition> {
					new MenuDefinition(Properties.Resources.Teams) {
						Contents = new List<MenuDefinition> {
							new MenuDefinition(Properties.Resources.ImportFromCSV, ImportTeams),
							new MenuDefinition(Properties.Resources.GenerateStartNumbers, GenerateStartNumbers),
							new MenuDefinition(Properties.Resources.PrintParticipantList, PrintParticipantsList),
							new MenuDefinition(Properties.Resources.Statistics, PrintStats)
						}
					}
				};
			}
		}

		public ObservableCollection<TeamViewModel> Teams { get; private set; }
		public TeamViewModel ActiveTeam { get; set; }
		public BindableCollection<int> Days { get; private set; }

		public int ActiveDay
		{
			get { return _activeDay; }
			set
			{
				// The static is set before the event is published, so handlers that read
				// TeamViewModel.CurrentDay see the new day. The enabled flag is re-notified
				// because it derives from the day.
				_activeDay = value;
				TeamViewModel.CurrentDay = value;
				EventAggregationProvider.EventAggregator.Publish(new CurrentDayChangedEvent());
				NotifyOfPropertyChange(() => ActiveDay);
				NotifyOfPropertyChange(() => CopyPresenceFromPreviousDayEnabled);
			}
		}

		public bool CopyPresenceFromPreviousDayEnabled
		{
			// Day 1 has no previous day, so copying is disabled there.
			get { return ActiveDay > 1; }
		}

		public void Handle(TeamsChangedEvent message)
		{
			if (IsActive) {
				GrabTeams();
			}
			else {
				ThreadPool.QueueUserWorkItem(_ => {
					GrabTeams();
				});
			}
		}

		private void GrabTeams()
		{
			var teams = Services.Client.GetTeams().Select(teamModel => new TeamViewModel(teamModel)).ToList();
			Teams = new ObservableCollection<TeamViewModel>(teams);
			NotifyOfPropertyChange(() => Teams);
		}

		public void EditTeam(TeamViewModel team)
		{
			// With no argument, the selected team is edited; if neither is set, nothing opens.
			if (team == null) {
				team = ActiveTeam;
			}

			if (team != null) {
				// The edit dialog receives the team's model and the day count from the params.
				var viewModel = new TeamEditViewModel(team.TeamModel, Services.Client.GetParams().Days);
				WindowManagementProvider.WindowManager.ShowDialog(viewModel);
			}
		}

		public void NewTeam()
		{
			// A new team starts with an empty SquadModel.
			var model = new TeamModel {
				Squad = new SquadModel()
			};
			var viewModel = new TeamEditViewModel(model, Services.Client.GetParams().Days);
			WindowManagementProvider.WindowManager.ShowDialog(viewModel);
		}

		public void DestroyTeam()
		{
			if (ActiveTeam == null) {
				return;
			}

			var response = MessageBox.Show(Properties.Resources.ReallyDeleteTeam, Properties.Resources.Really, MessageBoxButton.YesNo);
			if (response == MessageBoxResult.Yes) {
				// Deletion goes through a TeamEditViewModel built on the team's model, the same
				// type the edit dialog uses.
				var viewModel = new TeamEditViewModel(ActiveTeam.TeamModel, Services.Client.GetParams().Days);
				viewModel.Destroy();
			}
		}

		public bool IsCloseable()
		{
			return false;
		}

		public void CopyPresenceFromPreviousDay()
		{
		    var response = MessageBox.Show(Properties.Resources.ReallyCopyPresence + " " + Properties.Resources.OverwritePresenceInfo,
		                                   Properties.Resources.Really, MessageBoxButton.YesNo);
		    if (response == MessageBoxResult.No) {
		        return;
		    }

		    // The presence actions use _activeDay, the day picked in the Days list. Each action
		    // asks first, and only No cancels.
		    Services.Client.CopyPresenceFromPreviousDay(_activeDay);
		}

		public void InvertPresence()
		{
		    var response = MessageBox.Show(Properties.Resources.ReallyInvertPresence + " " + Properties.Resources.OverwritePresenceInfo,
		    Properties.Resources.Really,
		    MessageBoxButton.YesNo);
		    if (response == MessageBoxResult.No) {
		        return;
		    }

		    Services.Client.InvertPresence(_activeDay);
		}

		public void SetAllToPresent()
		{
		    var response = MessageBox.Show(Properties.Resources.ReallySetAllToPresent + " " + Properties.Resources.OverwritePresenceInfo,
		    Properties.Resources.Really,
		    MessageBoxButton.YesNo);
		    if (response == MessageBoxResult.No) {
		        return;
		    }

		    Services.Client.SetAllToPresent(_activeDay);
		}

		public void GenerateStartNumbers()
		{
			var dialog = new GenerateStartNumbersDialogViewModel();
			var result = WindowManagementProvider.WindowManager.ShowDialog(dialog);
			// A null result (the dialog was closed) or false cancels. Otherwise the dialog's
			// category choice and minimum spacing are sent to the client.
			if (!result.HasValue || !result.Value) {
				return;
			}

			Services.Client.GenerateStartNumbers(dialog.UseCategories, dialog.MinimumSpacing);
		}

		public void PrintParticipantsList()
		{
			var template = new ReloadingListTemplateViewModel<TeamModel>(() => Services.Client.GetTeams(), false) {
				TitleKey = "ParticipantList"
			};
			var e = new ShowViewModel(new BrowserViewModel(() => Properties.Resources.participant_list_template, template));
			EventAggregationProvider.EventAggregator.Publish(e);
		}

		public void PrintStats()
		{
			var template = new StatisticsTemplateViewModel {
				TitleKey = "Statistics"
			};
			var e = new ShowViewModel(new BrowserViewModel(() => Properties.Resources.statistics_template, template));
			EventAggregationProvider.EventAggregator.Publish(e);
		}

		public void RemoveFromSubsequentRuns()
		{
			if (ActiveTeam == null) {
				return;
			}

			// The prompt names the selected team's handler and dog.
			var response = MessageBox.Show(
				string.Format(Properties.Resources.RemoveFromSubsequentRunsFormat, ActiveTeam.TeamModel.HandlerFullName, ActiveTeam.TeamModel.DogFullName),
				Properties.Resources.Really,
				MessageBoxButton.YesNo);
			if (response == MessageBoxResult.No) {
				return;
			}
			Services.Client.RemoveFromSubsequentRuns(ActiveTeam.TeamModel);
		}

		public void ImportTeams()
		{
			var dialog = new System.Windows.Forms.OpenFileDialog {
				Filter = Properties.Resources.CSVFiles + " (*.csv)|*.csv"
			};
			if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
				try
				{
					using (var fs = new StreamReader(dialog.FileName, Encoding.UTF8)) {
						var csv = new CsvReader(fs);
						var teams = csv.GetRecords<TeamModel>();
						// CsvHelper's GetRecords reads lazily, so ToList runs inside the using
						// block while the file is still open. The whole batch then goes to the
						// client in one call.
						Services.Client.AddTeams(teams.ToList());
					}
				} catch (CsvReaderException x) {
					MessageBox.Show(Properties.Resources.ErrorInCSVFile + ":\n\n" + x.Message);
				} catch (IOException x) {
					MessageBox.Show(ExceptionMessageHelpers.OpenFileFailure(x), Properties.Resources.Error);
				}
			}
		}
	}
}
