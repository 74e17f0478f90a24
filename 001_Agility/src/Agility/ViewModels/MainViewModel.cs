/*
 * Hosts the application's screens side by side and builds the shell menu from a stopwatch entry
 * merged with the menu entries of every open screen that has one. When the view loads it opens
 * four screens and activates the teams screen. Later screens arrive as ShowViewModel messages from
 * the shared event aggregator, which it subscribes to when constructed. Writing lists are handled
 * specially so that a new one replaces any writing list already open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.VisualStyles;
using Agility.Contracts;
using Agility.Utility;
using Agility.Utility.Messaging;
using Caliburn.Micro;
using Action = System.Action;

namespace Agility.ViewModels
{
    [Export(typeof(MainViewModel))]
    class MainViewModel : Conductor<IScreen>.Collection.AllActive, IHandle<ShowViewModel>
    {
        public MainViewModel()
        {
            // Without this subscription Handle would never receive the ShowViewModel messages that
            // other screens, such as the runs screen, publish to open new views.
            EventAggregationProvider.EventAggregator.Subscribe(this);
            // The menu holds the open screens' entries, so it is read again whenever they change.
            Items.CollectionChanged += (s, e) => NotifyOfPropertyChange(() => MenuItems);
        }

        public override string DisplayName
        {
            // The title is constant; the empty setter below discards any value assigned to it.
            get => "Talvitia";
            set { }
        }

        /// <summary>
        /// A new list is built on each read, so every MenuItems read starts from the same fixed
        /// stopwatch entry.
        /// </summary>
        List<MenuDefinition> DefaultMenuItems => new List<MenuDefinition> {
            new MenuDefinition(Properties.Resources.Stopwatch) {
                Contents =  new List<MenuDefinition> {
                    new MenuDefinition(Properties.Resources.ConnectStopwatch, ConnectStopwatch),
                }
            }
        };

        /// <summary>
        /// Bound as the action of the ConnectStopwatch menu entry; the dialog is shown modally.
        /// </summary>
        private void ConnectStopwatch()
        {
            WindowManagementProvider.WindowManager.ShowDialog(new ConnectStopwatchViewModel());
        }

        /// <summary>
        /// Built fresh on every read; the view is told to re-read it whenever Items changes.
        /// </summary>
        public List<MenuDefinition> MenuItems => MenuDefinitionList.Merge(
            DefaultMenuItems,
            Items.OfType<IHasMenu>()
                .Select(i => i.MenuItems)
                .SelectMany(i => i)
            )
            .ToList();


        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            // The teams screen is kept in a variable so that it can be activated once all four
            // screens have been added.
            var teamsVm = new TeamsViewModel();
            Items.Add(teamsVm);
            Items.Add(new RunsViewModel());
            Items.Add(new SquadsViewModel());
            Items.Add(new SumsViewModel());
            ActivateItem(teamsVm);
        }


        private void CloseAllWindowsOfType<T>()
        {
            // ToList takes a snapshot first, because CloseItem removes entries from Items and
            // enumerating the live collection while it changes would throw.
            foreach (var window in Items.OfType<T>().ToList())
            {
                this.CloseItem(window);
            }
        }

        public void Handle(ShowViewModel message)
        {
            if (message.ViewModel is WritingListViewModel)
            {
                // Any writing list already open is closed before the new one is added, so this
                // path leaves at most one open, and the new one gets AutoLock switched on.
                CloseAllWindowsOfType<WritingListViewModel>();
                ((WritingListViewModel)message.ViewModel).AutoLock = true;
            }

            Items.Add(message.ViewModel);
        }
    }
}
