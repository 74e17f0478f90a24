/*
 * Lists the runs fetched from the network client and tracks the grid's multi-selection to drive
 * run commands: editing, start lists, writing lists, results, sorting, spacing, regeneration and
 * CSV export. Most views are built as a reloading list wrapped in a browser view and published as
 * a ShowViewModel message, which the main conductor opens. Copy and paste work in two steps: a
 * single selected run is stored as CopySource, and its start list or parameters are then applied
 * to every selected run. RunViewModel wraps one RunModel and exposes its fields for binding.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Controls;
using Agility.Contracts;
using Agility.Models;
using Agility.Models.Computed;
using Agility.Models.Interfaces;
using Agility.Models.Secondary;
using Agility.Models.Template;
using static Agility.Network.Services;
using Agility.Properties;
using Agility.Utility;
using Agility.Utility.Enums;
using Agility.Utility.Messaging;
using Agility.ViewModels.Runs;
using Agility.ViewModels.StartList;
using Caliburn.Micro;
using Size = Agility.Utility.Enums.Size;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace Agility.ViewModels
{
    [Export(typeof(RunsViewModel))]
    class RunsViewModel : Screen, IHandle<RunsChangedEvent>, ICloseable, IHasMenu
    {
        /// <summary>
        /// Mirrors the grid selection. Only RunSelectionChanged updates it, so its order follows
        /// the order in which runs were selected.
        /// </summary>
        public List<RunViewModel> ActiveRuns { get; set; } = new List<RunViewModel>();

        public RunsViewModel()
        {
            EventAggregationProvider.EventAggregator.Subscribe(this);
            // Loading here means Runs is filled before the view binds to it.
            GrabRuns();
        }

        public override string DisplayName => Resources.Runs;

        public ObservableCollection<RunViewModel> Runs { get; private set; }

        /// <summary>
        /// Returns a run only when exactly one is selected. With two selected it returns null, so
        /// single-run commands do nothing during a multi-selection.
        /// </summary>
        RunViewModel ActiveRun => ActiveRuns.Count > 1 ? null : ActiveRuns.FirstOrDefault();

        /// <summary>
        /// Backing store. Writes go through CopySource so the paste flags and the label are
        /// announced again.
        /// </summary>
        RunViewModel _copySource { get; set; }
        public RunViewModel CopySource
        {
            get => _copySource;
            set
            {
                _copySource = value;
                NotifyOfPropertyChange(() => CopySource);
                NotifyOfPropertyChange(() => CanPasteStartList);
                NotifyOfPropertyChange(() => CanPasteParameters);
                NotifyOfPropertyChange(() => PasteGroupLabel);
            }
        }

        /// <summary>
        /// Pasting needs a source, at least one target, and no target with the source's Id, so a
        /// run can never be pasted onto itself.
        /// </summary>
        public bool CanPasteParameters => _copySource != null
                                          && ActiveRuns.Count > 0
                                          && ActiveRuns.All(r => r.Id != _copySource.Id);
        
        /// <summary>
        /// A start list may also be pasted only where every target has the same Squads flag as the
        /// source. For example, a squad run's start list cannot go onto an individual run.
        /// </summary>
        public bool CanPasteStartList => CanPasteParameters
                                         && ActiveRuns.All(r => r.Squads == _copySource.Squads);

        public List<MenuDefinition> MenuItems => new List<MenuDefinition> {
            new MenuDefinition(Resources.Export) {
                Contents = new List<MenuDefinition> {
                    new MenuDefinition(Resources.ExportResults, ExportResults),
                    new MenuDefinition(Resources.ExportResultsByRow, ExportResultsByRow),
                    new MenuDefinition(Resources.MultiCompetitionSum, MultiCompetitionSum),
                }
            }
        };

        
        /// <summary>
        /// Applies the selection change in steps: added items are appended and removed items are
        /// taken out, then the properties that depend on the selection are announced. ToList is
        /// needed because ForEach is a List method.
        /// </summary>
        public void RunSelectionChanged(SelectionChangedEventArgs obj)
        {
            ActiveRuns.AddRange(obj.AddedItems.Cast<RunViewModel>());

            obj.RemovedItems.Cast<RunViewModel>().ToList().ForEach(w => ActiveRuns.Remove(w));

            NotifyOfPropertyChange(() => ActiveRuns);
            NotifyOfPropertyChange(() => IsSingleSelect);
            NotifyOfPropertyChange(() => CanPasteStartList);
            NotifyOfPropertyChange(() => CanPasteParameters);
        }

        public void Handle(RunsChangedEvent message)
        {
            // Reloading replaces every RunViewModel, so the stored source no longer belongs to the
            // list and is cleared.
            GrabRuns();
            CopySource = null;
        }

        public void SetCopySource()
        {
            // Only a single selection can become the source; with none or several selected the
            // call does nothing.
            if (ActiveRun != null)
            {
                CopySource = ActiveRun;
            }
        }

        public string PasteGroupLabel
        {
            get
            {
                var result = Resources.PasteRunData;
                if (CopySource != null)
                {
                    // Appends the source run's full name so the menu label shows what will be
                    // pasted.
                    result += $" z {CopySource.FullName}";
                }

                return result;
            }
        }

        public void PasteStartList()
        {
            // Checked again so that a call made when the conditions no longer hold does nothing.
            if (!CanPasteStartList)
            {
                return;
            }

            // The prompt wording depends on whether one or several runs are targets; answering No
            // cancels everything.
            if (MessageBox.Show(IsSingleSelect ? Resources.ReallyPasteStartList : Resources.ReallyPasteStartListToMultiple,
                    Resources.Really, System.Windows.MessageBoxButton.YesNo) ==
                System.Windows.MessageBoxResult.No)
            {
                return;
            }

            foreach (var run in ActiveRuns)
            {
                // One server call per target, each copying from the source Id. The long Ids are
                // cast to int.
                Client.CopyStartList((int)_copySource.Id, (int)run.Id);
            }
        }

        

        public void PasteParameters()
        {
            if (!CanPasteParameters)
            {
                return;
            }

            if (MessageBox.Show(IsSingleSelect ? Resources.ReallyPasteParams : Resources.ReallyPasteParamsToMultiple,
                    Resources.Really, System.Windows.MessageBoxButton.YesNo) ==
                System.Windows.MessageBoxResult.No)
            {
                return;
            }

            // Parameters are copied into each target's model locally, and all the targets are then
            // saved in one SaveRuns call.
            List<RunModel> runs = ActiveRuns.Select(r => r.Run).ToList();
            foreach (var run in runs)
            {
                run.CopyParamsFrom(CopySource.Run);
            }
            
            Client.SaveRuns(runs);
        }

        void GrabRuns()
        {
            // Every fetched model is wrapped, and the whole collection is replaced rather than
            // updated, so the new instance is announced.
            var runVms = Client.GetRuns().Select(run => new RunViewModel(run)).ToList();

            Runs = new ObservableCollection<RunViewModel>(runVms);
            NotifyOfPropertyChange(() => Runs);
        }

        public void NewRun()
        {
            // The blank model goes only to the edit dialog; this method does not save it.
            var run = new RunModel();
            var vm = new RunViewModel(run);
            WindowManagementProvider.WindowManager.ShowDialog(new RunEditViewModel(vm));
        }

        public void EditRun(RunViewModel run)
        {
            if (run != null)
                EditRun(new List<RunViewModel> { run });
        }

        /// <summary>
        /// Opens one edit dialog for all the given runs together.
        /// </summary>
        void EditRun(IEnumerable<RunViewModel> runs)
        {
            if (runs != null)
            {
                var vm = new RunEditViewModel(runs);
                WindowManagementProvider.WindowManager.ShowDialog(vm);
            }
        }

        public void EditActiveRun()
        {
            // One selected run goes through the single-run overload, several selected runs share
            // one dialog, and no selection does nothing.
            if (ActiveRun != null)
            {
                EditRun(ActiveRun);
            } else if (ActiveRuns.Count > 0)
            {
                EditRun(ActiveRuns);
            }
        }

        public void ShowResults(bool print = false)
        {
            if (ActiveRun == null) return;

            // The run's Squads flag decides between squad results and individual results.
            if (ActiveRun.Squads)
            {
                ShowSquadResults(print);
            }
            else
            {
                ShowIndividualResults(print);
            }
        }

        /// <summary>
        /// Always reports that this screen cannot be closed.
        /// </summary>
        public bool IsCloseable()
        {
            return false;
        }

        void ShowSquadResults(bool print)
        {
            // The Id is copied into a local variable so the reload lambda keeps this run even if
            // the selection, and with it ActiveRun, changes later.
            int runId = (int) ActiveRun.Id;
            var resultsVm = new ReloadingListTemplateViewModel<ComputedSquadResultModel>(() => Client.GetSquadResults(runId), false)
            {
                TitleKey = "SquadResults",
                Subtitle = ActiveRun.FullName,
                RunIds = new List<int>() { runId }
            };
            // Publishing hands the view to MainViewModel.Handle, which adds it to the open
            // screens.
            var message = new ShowViewModel(new BrowserViewModel(() => Resources.squad_results_template, resultsVm));
            EventAggregationProvider.EventAggregator.Publish(message);
        }

        void ShowIndividualResults(bool print)
        {
            int runId = (int) ActiveRun.Id;
            var resultsVm = new ReloadingListTemplateViewModel<ComputedResultModel>(() => Client.GetResults(runId), false)
            {
                TitleKey = "Results",
                Subtitle = ActiveRun.FullName,
                RunIds = new List<int>() { runId },
                AdditionalInfoProvider = () => Stats.GetResultStats(Client.GetResults(runId), Client.GetParams().PrintCulture)
            };
            var message = new ShowViewModel(new BrowserViewModel(() => Resources.results_template, resultsVm));
            EventAggregationProvider.EventAggregator.Publish(message);
        }

        public void PrintResults()
        {
            ShowResults(true);
        }

        public void ShowWritingList(bool print = false)
        {
            if (ActiveRun == null) return;
            int runId = (int) ActiveRun.Id;

            Screen browserVm;
            // Squad runs use the squad writing-list source and template, and other runs use the
            // individual ones.
            if (ActiveRun.Squads)
            {
                var listVm = new ReloadingListTemplateViewModel<SquadStartListItemModel>(() => Client.GetSquadStartList(runId), false)
                {
                    TitleKey = "SquadWritingList",
                    Subtitle = ActiveRun.FullName,
                    RunIds = new List<int>() { runId }
                };
                browserVm = new BrowserViewModel(() => Resources.squad_writing_list_template, listVm);
            }
            else
            {
                var listVm = new ReloadingListTemplateViewModel<StartListItemModel>(() => Client.GetStartList(runId, false), false)
                {
                    TitleKey = "WritingList",
                    Subtitle = ActiveRun.FullName,
                    RunIds = new List<int>() { runId }
                };
                browserVm = new BrowserViewModel(() => Resources.writing_list_template, listVm);
            }
            
            var message = new ShowViewModel(browserVm);
            EventAggregationProvider.EventAggregator.Publish(message);
        }

        public void EditStartList()
        {
            if (ActiveRun != null)
            {
                // The cast gives both branches of the conditional the common type Screen.
                Screen vm = ActiveRun.Squads
                    ? (Screen) new SquadStartListViewModel(ActiveRun)
                    : new SinglesStartListViewModel(ActiveRun);
                var message = new ShowViewModel(vm);
                EventAggregationProvider.EventAggregator.Publish(message);
            }
        }

        public void EditResults()
        {
            if (ActiveRun == null) return;
            // MainViewModel.Handle closes any writing list already open and switches AutoLock on
            // for this one.
            var message = new ShowViewModel(new WritingListViewModel(ActiveRun));
            EventAggregationProvider.EventAggregator.Publish(message);
        }

        public void ShowStartList(bool print = false)
        {
            if (ActiveRun == null) return;
            int runId = (int) ActiveRun.Id;
            
            Screen browserVm;
            if (ActiveRun.Squads)
            {
                var listVm = new ReloadingListTemplateViewModel<SquadStartListItemModel>(() => Client.GetSquadStartList(runId), false)
                {
                    TitleKey = "SquadStartList",
                    Subtitle = ActiveRun.FullName,
                    RunIds = new List<int>() { runId }
                };
                browserVm = new BrowserViewModel(() => Resources.squad_start_list_template, listVm);
            }
            else
            {
                var listVm = new ReloadingListTemplateViewModel<StartListItemModel>(() => Client.GetStartList(runId, false), false)
                {
                    TitleKey = "IndividualStartList",
                    Subtitle = ActiveRun.FullName,
                    RunIds = new List<int>() { runId }
                };
                browserVm = new BrowserViewModel(() => Resources.start_list_template, listVm);
            }
            
            var message = new ShowViewModel(browserVm);
            EventAggregationProvider.EventAggregator.Publish(message);
        }

        public void SortByRunResults()
        {
            if (ActiveRun == null)
            {
                return;
            }
            // The sort dialog receives the full run list together with the selected run.
            var vm = new RunSortDialogViewModel(Runs, ActiveRun);
            WindowManagementProvider.WindowManager.ShowDialog(vm);
        }

        public void EnsureSpacing()
        {
            if (ActiveRun == null)
            {
                return;
            }
            var vm = new RunSpacingDialogViewModel(ActiveRun);
            WindowManagementProvider.WindowManager.ShowDialog(vm);
        }

        public void RegenerateStartList(bool randomize = false)
        {
            if (ActiveRun == null)
            {
                return;
            }

            // Regenerating replaces the start list, so the user confirms first; randomize is
            // passed to the server unchanged.
            if (MessageBox.Show(Resources.RegenerateStartListPrompt, Resources.Really,
                    System.Windows.MessageBoxButton.YesNo) ==
                System.Windows.MessageBoxResult.No)
            {
                return;
            }

            Client.RegenerateStartList(ActiveRun.Id, randomize);
        }

        public void MultiCompetitionSum()
        {
            var vm = new MultiCompetitionSumViewModel();
            WindowManagementProvider.WindowManager.ShowDialog(vm);
        }

        public void ExportStickerData()
        {
            DoExport(StickerModel.WriteCsv);
        }

        public void ExportResults()
        {
            DoExport(KacrResultExportModel.WriteCsv);
        }

        public void ExportResultsByRow()
        {
            DoExport(ByRowResultExportModel.WriteCsv);
        }

        /// <summary>
        /// The export function receives the chosen path and returns false on failure, which brings
        /// up an error box. Cancelling the dialog exports nothing.
        /// </summary>
        void DoExport(Func<string, bool> exportFunc)
        {
            var sfd = new System.Windows.Forms.SaveFileDialog()
            {
                OverwritePrompt = true,
                Filter = $"{Resources.CSVFiles} (*.csv)|*.csv",
                AddExtension = true
            };
            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (!exportFunc(sfd.FileName))
                {
                    MessageBox.Show(Resources.CannotOpenFile, Resources.Error, System.Windows.MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// True for zero or one selected runs, which picks the singular prompt wording.
        /// </summary>
        public bool IsSingleSelect => ActiveRuns.Count <= 1;
    }

    /// <summary>
    /// Read-only wrapper; each property is read from the wrapped RunModel every time it is
    /// accessed, and Id is what paste and copy checks compare.
    /// </summary>
    public class RunViewModel : IHasId
    {
        public readonly RunModel Run;

        public RunViewModel(RunModel run)
        {
            Run = run;
        }

        public string DisplayName
        {
            // Constant title; the setter discards any value assigned.
            get => Resources.EditRun;
            set { }
        }

        /// <summary>
        /// The judge names come from JudgeData when read, so every run returns the same list.
        /// </summary>
        public List<string> Judges => JudgeData.Judges.Select(j => j.FullName).ToList();

        public string RunName => Run.Name;
        public int Day => Run.Day;
        public RunSize Size => Run.Size;
        public RunStyle Style => Run.Style;
        public string DisplaySquads => Languages.ToTranslatedString(Run.Squads);
        public string Judge => Run.Judge;
        /// <summary>
        /// Combined runs show an empty category instead of the model's Category.
        /// </summary>
        public string ShowableCategory => Run.Variant == RunVariant.Combined ? String.Empty : Run.Category.ToString();
        public string FullName => Run.FullName;

        public long Id => Run.Id;
        public bool Squads => Run.Squads;
        public Category Category => Run.Category;
        public RunVariant Variant => Run.Variant;
    }
}
