/*
 * Gathers several competition files and exports their combined sums into an output folder. The
 * list starts with the competition in the open database. AddCompetition appends files chosen in a
 * dialog, and RemoveCompetition drops the selected entry only when its ThisCompetition is false.
 * Done passes the title, the list and the folder to MultiCompentitonSummer.ExportSums, then opens
 * the folder through the shell.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Agility.Models;
using System.Windows.Forms;
using System.IO;
using Agility.Network;
using Agility.Properties;
using System.ComponentModel.Composition;
using Agility.Utility;
using System.Windows.Input;

namespace Agility.ViewModels
{
    [Export(typeof(MultiCompetitionSumViewModel))]
    class MultiCompetitionSumViewModel : Caliburn.Micro.Screen, ICloseable
    {
        public override string DisplayName { get => Resources.MultiCompetitionSum; set { } }

        /// <summary>
        /// Seeded with one entry read from the open database file, so the list starts with exactly
        /// one competition.
        /// </summary>
        public ObservableCollection<MultiCompentitonSummer.CompetitionToSum> Competitions { get; } =
            new ObservableCollection<MultiCompentitonSummer.CompetitionToSum>(
                new[] { MultiCompentitonSummer.RetrieveInfo(Database.Instance.Filename) });

        private MultiCompentitonSummer.CompetitionToSum _activeCompetition;
        public MultiCompentitonSummer.CompetitionToSum ActiveCompetition
        {
            get => _activeCompetition;
            set
            {
                _activeCompetition = value;
                NotifyOfPropertyChange("");
            }
        }

        public bool IsCloseable()
        {
            return true;
        }

        public string ExportTitle { get; set; }

        public string OutputFolderPath { get; set; } = Path.GetDirectoryName(Database.Instance.Filename);

        /// <summary>
        /// False when nothing is selected, because the null-conditional gives null and null ==
        /// false is false. It is also false for the open competition's own entry.
        /// </summary>
        public bool RemoveCompetitionEnabled => ActiveCompetition?.ThisCompetition == false;

        public bool DoneEnabled { get; private set; } = true;

        /// <summary>
        /// The title is looked up in the print culture taken from the network client's parameters,
        /// not the interface culture.
        /// </summary>
        public MultiCompetitionSumViewModel()
        {
            ExportTitle = Resources.ResourceManager.GetString("Sums", Network.Services.Client.GetParams().PrintCulture);
        }

        public void RemoveCompetition()
        {
            if (!RemoveCompetitionEnabled)
            {
                return;
            }

            Competitions.Remove(ActiveCompetition);
            ActiveCompetition = null;
            NotifyOfPropertyChange("");
        }

        public void BrowseForOutputFolder()
        {
            var dialog = new FolderBrowserDialog {SelectedPath = OutputFolderPath};
            // Cancelling the dialog keeps the previous folder unchanged.
            var shouldUpdate = dialog.ShowDialog() == DialogResult.OK;
            if (!shouldUpdate)
            {
                return;
            } 
                
            OutputFolderPath = dialog.SelectedPath;
            NotifyOfPropertyChange(() => OutputFolderPath);
        }

        public void AddCompetition()
        {
            var dialog = new OpenFileDialog { CheckFileExists = true };
            if (!DialogUtils.GetTalvitiaFile(dialog))
            {
                return;
            }
            // don't add the same competition twice!
            if (Competitions.Any(c => c.Filename == dialog.FileName))
            {
                return;
            }
            // Reading the file can throw IOException. The error is shown and the list is left as
            // it was.
            try
            {
                var newComp = MultiCompentitonSummer.RetrieveInfo(dialog.FileName);
                Competitions.Add(newComp);
                ActiveCompetition = newComp;
                NotifyOfPropertyChange("");
            }
            catch (IOException e)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(e.OpenFileFailure(), Resources.Error);
            }
        }

        public void Done()
        {
            // DoneEnabled guards against a second export while one runs. It is cleared before the
            // export and restored in finally, whether the export succeeds or throws.
            if (!DoneEnabled)
            {
                return;
            }
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

            DoneEnabled = false;
            NotifyOfPropertyChange(() => DoneEnabled);

            try
            {
                MultiCompentitonSummer.ExportSums(ExportTitle, Competitions.ToList(), OutputFolderPath);

                // Turns the folder into a full path with a trailing separator, for example C:\out
                // becomes C:\out\, and starts it through the shell.
                var fullPath = Path.GetFullPath(OutputFolderPath) + Path.DirectorySeparatorChar;
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(fullPath) { UseShellExecute = true });
            }
            catch (IOException e)
            {
                // Resets the wait cursor before the message box appears. Only IOException is
                // caught here, so other exceptions propagate after the finally block runs.
                Mouse.OverrideCursor = null;
                Xceed.Wpf.Toolkit.MessageBox.Show(e.OpenFileFailure(), Resources.Error);
            }
            finally
            {
                DoneEnabled = true;
                NotifyOfPropertyChange(() => DoneEnabled);

                Mouse.OverrideCursor = null;
            }
        }
    }
}
