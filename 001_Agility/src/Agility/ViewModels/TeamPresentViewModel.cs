/*
 * Shows one team's attendance for a single day on top of a TeamModel. Present exposes the stored
 * value as a whole, while IsPresent reads and writes only the given day through the model. Either
 * setter notifies both properties, since a change to one changes the other.
 */
using Agility.Models;
using Caliburn.Micro;

namespace Agility.ViewModels
{
    public class TeamPresentViewModel : PropertyChangedBase
    {
        private readonly TeamModel _team;
        /// <summary>
        /// Fixed at construction, and every IsPresent read and write uses this day.
        /// </summary>
        public int Day { get; }
        
        public TeamPresentViewModel(int day, TeamModel team)
        {
            Day = day;
            _team = team;
        }

        public long Present
        {
            get => _team.Present;
            set
            {
                if (value == _team.Present)
                {
                    return;
                }

                _team.Present = value;
                NotifyOfPropertyChange(() => Present);
                NotifyOfPropertyChange(() => IsPresent);
            }
        }

        public bool IsPresent
        {
            get => _team.IsPresent(Day);
            set
            {
                if (value == _team.IsPresent(Day))
                {
                    return;
                }

                _team.SetPresent(Day, value);
                NotifyOfPropertyChange(() => Present);
                NotifyOfPropertyChange(() => IsPresent);
            }
        }
    }
}
