using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Agility.Models.Interfaces;
using Agility.Network;
using Agility.Properties;
using Agility.Utility;
using Agility.Utility.Messaging;
using Caliburn.Micro;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace Agility.ViewModels.StartList
{
    /// <summary>
    /// Hand editing of a run's start order: the selected entry moves one place up or down, and
    /// the removed marks of the whole run can be inverted.
    /// </summary>
    abstract class StartListViewModelBase<T> : Screen where T : class, IHasSort, IHasId
    {
        protected readonly RunViewModel _run;

        protected StartListViewModelBase(RunViewModel run)
        {
            _run = run;
            StartListItems = new BindableCollection<T>();
            Reload();
        }

        public override string DisplayName { get => Resources.EditStartList + " - " + _run.FullName; set { } }

        public BindableCollection<T> StartListItems { get; }

        public T ActiveStartListItem { get; set; }

        protected abstract List<T> GrabItems();

        /// <summary>
        /// Reads the order again and selects the entry with the given Id.
        /// </summary>
        private void Reload(long selectedId = 0)
        {
            StartListItems.Clear();
            StartListItems.AddRange(GrabItems());
            ActiveStartListItem = StartListItems.FirstOrDefault(i => i.Id == selectedId);
            NotifyOfPropertyChange(() => ActiveStartListItem);
        }

        /// <summary>
        /// Open lists of the run reload, and so does this one.
        /// </summary>
        private void Changed(long selectedId)
        {
            EventAggregationProvider.EventAggregator.Publish(new ResultsChangedEvent(_run.Id));
            Reload(selectedId);
        }

        public void MoveUp() => Move(-1);

        public void MoveDown() => Move(1);

        /// <summary>
        /// The entry takes the place of its neighbour, which shifts by one.
        /// </summary>
        private void Move(int by)
        {
            var item = ActiveStartListItem;
            var idx = StartListItems.IndexOf(item);
            if (item == null || idx + by < 0 || idx + by >= StartListItems.Count)
            {
                return;
            }

            item.Sort.Value = StartListItems[idx + by].Sort.Value;
            Database.Instance.UpdateSort(item.Sort);
            Changed(item.Id);
        }

        public void InvertRemoval()
        {
            if (MessageBox.Show(Resources.ReallyInvertTeamRemoved, Resources.Really, MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return;
            }

            Database.Instance.InvertSortRemoved(_run.Id);
            Changed(ActiveStartListItem?.Id ?? 0);
        }
    }
}
