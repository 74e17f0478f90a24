/*
 * Presents one start-list row for result entry. Team details are read from the row's model, and
 * the result fields write into its Result and then send it to the server. Each save runs on the
 * thread pool under a per-row lock and publishes a random token before the request. SetResultData
 * writes all result fields with a single save, and SetState records a CurrentRunTeamState,
 * announcing it only when it changes.
 */
using Caliburn.Micro;
using Agility.Models.Computed;
using Agility.Network.Jobs;
using static Agility.Network.Services;
using Agility.Utility;
using Agility.Utility.Enums;
using Agility.Utility.Messaging;
using System;
using System.Threading;
using Agility.Models.Interfaces;

namespace Agility.ViewModels
{
    class WritingListItemViewModel : PropertyChangedBase, IEquatable<WritingListItemViewModel>, IHasId
    {
        public WritingListItemViewModel(StartListItemModel writingListItem)
        {
            // The Random also serves as the lock object in Save, so it must stay the same instance
            // for the life of the row.
            _random = new Random();
            ListItemModel = writingListItem;
        }

        private Random _random;

        private void Save()
        {
            // Queued to the thread pool so the setter returns without waiting for the request.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                // One save of this row at a time: each reads the result only once the one before
                // has been sent, so the last to run sends the newest values, and Random is never
                // used by two threads at once. The token is published before the request so that
                // a listener can match the server's answer to this item.
                lock (_random)
                {
                    var token = _random.Next();
                    EventAggregationProvider.EventAggregator.Publish(new TokenAddedEvent<WritingListItemViewModel>(this, token));
                    Client.SaveResult(ListItemModel.Result, token);
                }
            });
        }

        #region ViewModelValues

        public long RealOrder => ListItemModel.RealOrder;

        /// <summary>
        /// Gives empty text for a team in no squad.
        /// </summary>
        public string Squad => (ListItemModel.Team.Squad != null) ? ListItemModel.Team.Squad.Name : "";

        public long Mistakes
        {
            get => ListItemModel.Result.Mistakes;
            set
            {
                if (value == ListItemModel.Result.Mistakes)
                    return;

                ListItemModel.Result.Mistakes = value;

                // The save happens before the change notice, and only for a real change, because
                // of the guard above.
                Save();
                
                NotifyOfPropertyChange(() => Mistakes);
            }
        }

        public long Refusals
        {
            get => ListItemModel.Result.Refusals;
            set
            {
                if (value == ListItemModel.Result.Refusals)
                    return;

                ListItemModel.Result.Refusals = value;

                Save();

                NotifyOfPropertyChange(() => Refusals);
            }
        }

        public float Time
        {
            get => ListItemModel.Result.Time;
            set
            {
                // Only values closer than float.Epsilon count as equal, which in practice means
                // identical values, so changing 12.5 to 12.51 is saved.
                if(Math.Abs(value - ListItemModel.Result.Time) < float.Epsilon)
                    return;
                
                ListItemModel.Result.Time = value;

                Save();

                NotifyOfPropertyChange(() => Time);
            }
        }

        public bool Disq
        {
            get => ListItemModel.Result.Disqualified;
            set
            {
                if (value == ListItemModel.Result.Disqualified)
                    return;

                ListItemModel.Result.Disqualified = value;

                Save();

                NotifyOfPropertyChange(() => Disq);
            }
        }

        public string DogFullName => ListItemModel.Team.DogFullName;

        public string FullName => ListItemModel.Team.HandlerFullName;

        public string Size => ListItemModel.Team.Size.ToString();

        public string Breed => ListItemModel.Team.DogBreed;

        public long StartNum
        {
            get => ListItemModel.Team.StartNum;
            set
            {
                if (value == ListItemModel.Team.StartNum)
                {
                    return;
                }

                // Changes only the team in memory; unlike the result fields, this queues no save.
                ListItemModel.Team.StartNum = value;

                NotifyOfPropertyChange(() => StartNum);
            }
        }

        public StartListItemModel ListItemModel { get; set; }

        #endregion

        #region State-related code

        public long Id
        {
            get => ListItemModel.Team.Id;
            set
            {
                if (value == ListItemModel.Team.Id) return;

                ListItemModel.Team.Id = value;

                NotifyOfPropertyChange(() => Id);
            }
        }

        public bool Equals(WritingListItemViewModel obj)
        {
            // Rows are equal when their teams share an Id, whatever their results.
            return obj.Id == Id;
        }

        public CurrentRunTeamState State { get; private set; }

        public void SetState(CurrentRunTeamState state)
        {
            if (State == state)
                return;

            State = state;

            NotifyOfPropertyChange(() => State);
        }

        public void SetResultData(int mistakes, int refusals, decimal milliseconds, bool disq = false)
        {
            // Milliseconds become seconds rounded to two places. Decimal Math.Round sends
            // midpoints to the even digit, so 12345 ms gives 12.34 and 12355 ms gives 12.36.
            ListItemModel.Result.Time = (float)Math.Round(milliseconds/1000, 2);
            ListItemModel.Result.Mistakes = mistakes;
            ListItemModel.Result.Refusals = refusals;
            ListItemModel.Result.Disqualified = disq;

            // The fields are written to the model directly instead of through the setters, so one
            // save carries all four rather than four saves queued in turn.
            Save();

            NotifyOfPropertyChange(() => Time);
            NotifyOfPropertyChange(() => Mistakes);
            NotifyOfPropertyChange(() => Refusals);
            NotifyOfPropertyChange(() => Disq);
        }
        #endregion
    }
}
