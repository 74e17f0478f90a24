/*
 * Exposes one team model to data binding: each property reads and writes the model behind it and
 * raises a change notice only when the value really changes. The model in use is the one Clone
 * returns, not the argument, and the setters only change that object in memory. Presence is read
 * for the static CurrentDay shared by every instance, and a CurrentDayChangedEvent from the event
 * aggregator makes each instance re-announce IsPresent.
 */
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Agility.Models;
using Agility.Models.Interfaces;
using Agility.Properties;
using Agility.Utility;
using Agility.Utility.Messaging;

namespace Agility.ViewModels
{
    public class TeamViewModel : ValidatingScreen, IHasId, IHandle<CurrentDayChangedEvent>
    {
        protected TeamModel _team;
        protected TeamModel _cache;

        public override string DisplayName
        {
            // The title is fixed to the resource text, and any assignment to DisplayName is
            // dropped by the empty setter.
            get => Resources.EditTeam;
            set { }
        }

        public TeamViewModel(TeamModel team)
        {
            // Every member below reads _team, so they need a team to be given here.
            if (team != null) _team = (TeamModel)team.Clone();

            // Subscribing is what routes CurrentDayChangedEvent messages to Handle.
            EventAggregationProvider.EventAggregator.Subscribe(this);
        }

        public TeamViewModel(TeamViewModel team)
        {
            _team = (TeamModel)team.TeamModel.Clone();

            EventAggregationProvider.EventAggregator.Subscribe(this);
        }

        private SquadViewModel _squad;

        public SquadViewModel Squad
        {
            // Wraps the model's squad on first read and keeps that wrapper until the setter
            // replaces it.
            get => _squad ?? (_squad = new SquadViewModel(_team.Squad));
            set
            {
                // Compares by Id, so choosing another instance of the current squad changes
                // nothing. Otherwise the wrapper, the model's Squad and its SquadId are all set,
                // so they agree before the change is raised.
                if (_team.Squad.Id != value.Model.Id)
                {
                    _squad = value;

                    _team.Squad = value.Model;

                    _team.SquadId = value.Model.Id;

                    NotifyOfPropertyChange(() => Squad);
                }
            }
        }

        /// <summary>
        /// Both lists are rebuilt from the static data on every read, as breed full names and
        /// country codes.
        /// </summary>
        public List<string> Breeds => BreedData.Breeds.Select(b => b.FullName).ToList();
        public List<string> Countries => CountryData.Countries.Select(c => c.Code).ToList();

        public bool ClubMember
        {
            get => _team.ClubMember;
            set
            {
                // This equality guard, repeated by the setters below, keeps bindings from being
                // told of a change when the same value is written back.
                if (value == _team.ClubMember) return;

                _team.ClubMember = value;

                NotifyOfPropertyChange(() => ClubMember);
            }
        }

        public string BookNumber
        {
            get => _team.BookNumber;
            set
            {
                if (value == _team.BookNumber) return;

                _team.BookNumber = value;

                NotifyOfPropertyChange(() => BookNumber);
            }
        }

        public long StartNum
        {
            get => _team.StartNum;
            set
            {
                if (value == _team.StartNum) return;

                _team.StartNum = value;

                NotifyOfPropertyChange(() => StartNum);
            }
        }

        public string HandlerName
        {
            get => _team.HandlerName;
            set
            {
                if (value == _team.HandlerName) return;

                _team.HandlerName = value;

                NotifyOfPropertyChange(() => HandlerName);
            }
        }

        public long Paid
        {
            get => _team.Paid;
            set
            {
                if (value == _team.Paid) return;

                _team.Paid = value;

                NotifyOfPropertyChange(() => Paid);
            }
        }

        public string Osa
        {
            get => _team.Osa;
            set
            {
                if (value == _team.Osa) return;

                _team.Osa = value;

                NotifyOfPropertyChange(() => Osa);
            }
        }

        public string Country
        {
            get => _team.Country;
            set
            {
                // Validation runs before the equality guard, so a blank or whitespace country is
                // flagged even when it equals the stored one. Validate then throws, the binding
                // shows the error, and the model keeps its previous country.
                Validate(() => Country, () => !string.IsNullOrWhiteSpace(value));

                if (value == _team.Country) return;

                _team.Country = value;

                NotifyOfPropertyChange(() => Country);
            }
        }

        public string Note
        {
            get => _team.Note;
            set
            {
                if (value == _team.Note) return;

                _team.Note = value;

                NotifyOfPropertyChange(() => Note);
            }
        }

        public string DogKennel
        {
            get => _team.DogKennel;
            set
            {
                if (value == _team.DogKennel) return;

                _team.DogKennel = value;

                // DogFullName is read from the model and changes with kennel, name and nick, so
                // each of those setters also announces it; DogBreed does not.
                NotifyOfPropertyChange(() => DogKennel);
                NotifyOfPropertyChange(() => DogFullName);
            }
        }

        public string DogName
        {
            get => _team.DogName;
            set
            {
                if (value == _team.DogName) return;

                _team.DogName = value;

                NotifyOfPropertyChange(() => DogName);
                NotifyOfPropertyChange(() => DogFullName);
            }
        }

        public string DogBreed
        {
            get => _team.DogBreed;
            set
            {
                if (value == _team.DogBreed) return;

                _team.DogBreed = value;

                NotifyOfPropertyChange(() => DogBreed);
            }
        }

        public string DogNick
        {
            get => _team.DogNick;
            set
            {
                if (value == _team.DogNick) return;

                _team.DogNick = value;

                NotifyOfPropertyChange(() => DogNick);
                NotifyOfPropertyChange(() => DogFullName);
            }
        }

        public string DogFullName => _team.DogFullName;

        public string HandlerSurname
        {
            get => _team.HandlerSurname;
            set
            {
                if (value == _team.HandlerSurname) return;

                _team.HandlerSurname = value;

                NotifyOfPropertyChange(() => HandlerSurname);
            }
        }

        public Utility.Enums.Category Category
        {
            get => _team.Category;
            set
            {
                if (value == _team.Category) return;

                _team.Category = value;

                NotifyOfPropertyChange(() => Category);
            }
        }

        public Utility.Enums.Size Size
        {
            get => _team.Size;
            set
            {
                if (value == _team.Size) return;

                _team.Size = value;

                NotifyOfPropertyChange(() => Size);
            }
        }

        public long Present
        {
            get => _team.Present;
            set
            {
                if (value == _team.Present) return;

                _team.Present = value;

                NotifyOfPropertyChange(() => Present);
                // IsPresent is derived from the model's presence data, so it is re-announced
                // whenever Present changes.
                NotifyOfPropertyChange(() => IsPresent);
            }
        }

        public bool IsPresent => _team.IsPresent(CurrentDay);

        public void TogglePresence()
        {
            // Flips presence for the shared CurrentDay and saves the model at once, unlike the
            // property setters, which only change it in memory.
            _team.SetPresent(CurrentDay, !IsPresent);

            _team.Save();
        }

        public long Id
        {
            get => _team.Id;
            set
            {
                if (value == _team.Id) return;

                _team.Id = value;

                NotifyOfPropertyChange(() => Id);
            }
        }

        /// <summary>
        /// Static, so one value serves every team view model. Setting it raises nothing here;
        /// instances learn of a new day through CurrentDayChangedEvent.
        /// </summary>
        public static int CurrentDay { get; set; }

        public TeamModel TeamModel => _team;

        public void Handle(CurrentDayChangedEvent message)
        {
            // IsPresent is the only property here that depends on CurrentDay, so it is the only
            // one re-read.
            NotifyOfPropertyChange(() => IsPresent);
        }
    }
}
