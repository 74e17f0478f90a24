/*
 * Edits a team in a closable screen with an undo snapshot. The constructor builds one presence row
 * per day over the team model and lists the squads fetched from the network client. Activation
 * copies the team model into _cache. Deactivation copies that snapshot back onto this view model
 * unless Save has already cleared it, so leaving the screen any way other than Save undoes the
 * edits.
 */
using System.ComponentModel;
using System.Linq;
using Caliburn.Micro;
using Agility.Models;
using static Agility.Network.Services;
using Omu.ValueInjecter;

namespace Agility.ViewModels
{
    public class TeamEditViewModel: TeamViewModel, IEditableObject
    {
        public TeamEditViewModel(TeamModel team, int daysCount)
            : base(team)
        {
            TeamPresents = new BindableCollection<TeamPresentViewModel>();
            for (int i = 0; i < daysCount; i++)
            {
                // Days are numbered from 1, so a daysCount of 3 gives rows for days 1, 2 and 3,
                // all over the same team model.
                TeamPresents.Add(new TeamPresentViewModel(i + 1, _team));
            }

            Squads = new BindableCollection<SquadViewModel>();

            Squads.AddRange(Client.GetSquads().Select(s => new SquadViewModel(s)));
        }

        public BindableCollection<SquadViewModel> Squads { get; }

        /// <summary>
        /// The Squads box's choice: the listed instance of the team's squad, none while the team
        /// is in no squad.
        /// </summary>
        public SquadViewModel SelectedSquad
        {
            get => Squads.FirstOrDefault(s => s.Id == Squad.Id);
            // Goes through the Squad setter, which ignores a squad whose Id matches the current
            // one.
            set => Squad = value;
        }
        public BindableCollection<TeamPresentViewModel> TeamPresents { get; }

        public void FillFromWeb()
        {
        }
        public void BeginEdit()
        {
            _cache = new TeamModel();

            _cache.InjectFrom(_team);
        }

        public void CancelEdit()
        {
            if (_cache != null)
            {
                this.InjectFrom(_cache);

                _cache = null;
            }
        }

        public void EndEdit()
        {
            _cache = null;
        }

        public void Save()
        {
            _team.Save();

            // This must come before TryClose, because closing deactivates the screen and
            // CancelEdit would otherwise restore the snapshot over the saved values.
            EndEdit();

            TryClose();
        }

        public void Cancel()
        {
            TryClose();
        }

        public void Destroy()
        {
            _team.Destroy();
        }

        protected override void OnActivate()
        {
            BeginEdit();

            base.OnActivate();
        }

        protected override void OnDeactivate(bool close)
        {
            CancelEdit();

            base.OnDeactivate(close);
        }
    }
}
