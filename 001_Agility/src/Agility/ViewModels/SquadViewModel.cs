/*
 * Edits one squad as a dialog. The inherited selectable-children base holds the model, the
 * candidate teams that GrabItems loads, and the teams picked into SelectedItems. Writes to the
 * name and id go straight to the model and raise a change notice only when the value differs.
 * SortUp and SortDown reorder the picked teams.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using Agility.Contracts;
using Agility.Models;
using Agility.Models.Interfaces;
using Agility.Network;

using Caliburn.Micro;

namespace Agility.ViewModels
{
	public class SquadViewModel : SelectableChildrenBase<SquadModel, TeamModel>, IEquatable<SquadViewModel>, IHasId
	{
		public SquadViewModel(SquadModel squad)
			: base(squad)
		{ }


		public override string DisplayName
		{
			get {
				return Properties.Resources.EditSquad;
			}
			set {}
		}

		public string SquadName
		{
			get { return _model.Name; }
			set {
				if (value == _model.Name) {
					return;
				}
				_model.Name = value;
				NotifyOfPropertyChange(() => SquadName);
			}
		}

		public string MemberNames
		{
			// Rebuilt from the model's teams on every read; for example, handlers "A" and "B" give
			// "A, B".
			get { return string.Join(", ", _model.Teams.Select(t => t.HandlerFullName)); }
		}

		public bool Equals(SquadViewModel other)
		{
			return other.Id == Id;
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
			// A SquadId of 0 marks a team with no squad. With this squad's Id 5, teams in squads
			// 0, 5 and 7 yield the first two.
			var availableTeams = Services.Client.GetTeams().Where(t => t.SquadId == 0 || t.SquadId == _model.Id);
			_items = new ObservableCollection<TeamModel>(availableTeams);
			NotifyOfPropertyChange(() => Items);
		}

		protected override void RefreshProperties()
		{
			NotifyOfPropertyChange(() => SquadName);
			NotifyOfPropertyChange(() => MemberNames);
		}

		public void SortUp()
		{
			DoSort(true);
		}

		public void SortDown()
		{
			DoSort(false);
		}

		private void DoSort(bool up)
		{
			if (CurrentSelectedItem != null) {
				var idx = SelectedItems.IndexOf(CurrentSelectedItem);
				// Moving up needs idx above 0 and moving down needs idx below the last, so at
				// either edge the call does nothing. For example, idx 2 of 4 moving up is removed
				// and reinserted at 1.
				if ((up && idx > 0) || (!up && idx < SelectedItems.Count - 1)) {
					var item = CurrentSelectedItem;
					SelectedItems.RemoveAt(idx);
					SelectedItems.Insert(idx + (up ? -1 : 1), item);
					// Set again after the remove and insert so the moved team stays the current
					// selection.
					CurrentSelectedItem = item;
					NotifyOfPropertyChange(() => CurrentSelectedItem);
				}
			}
		}
	}
}
