/*
 * Drives the start screen. The user can create a new competition file, open an existing one, or
 * connect to a server, and each of these paths ends in ShowMainWindow. The local paths initialise
 * the database before starting local services. ShowMainWindow then connects the network stopwatch
 * if it was requested, opens the main window and closes this screen. The constructor caches
 * templates on a thread pool thread, so that work does not block the screen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Forms;

using Agility.Network;
using Agility.Utility;

using Caliburn.Micro;

using Xceed.Wpf.Toolkit;

namespace Agility.ViewModels
{
	class StartViewModel : Caliburn.Micro.Screen
	{
		private bool _connectNetworkStopwatch;

		public StartViewModel()
		{
			// The stopwatch defaults to this machine, and the print language defaults to the one
			// Languages reports.
			StopwatchAddress = "localhost";
			PrintLanguage = Languages.GetDefaultLanguage();
			ThreadPool.QueueUserWorkItem(_ => {
				Templates.CacheTemplates();
			});
		}

		public override string DisplayName
		{
			get { return "Talvitia Basic"; }
			set { }
		}

		public List<Languages.Language> PrintLanguages
		{
			get { return Languages.GetSupportedLanguages(); }
		}

		public bool ShouldShowNetworking
		{
			get { return false; }
		}

		public Languages.Language PrintLanguage { get; set; }

		public string StopwatchAddress { get; set; }

		public bool ConnectNetworkStopwatch
		{
			get { return _connectNetworkStopwatch; }
			set {
				_connectNetworkStopwatch = value;
				NotifyOfPropertyChange(() => ConnectNetworkStopwatch);
			}
		}

		public void NewCompetition(DateTime dateFrom, DateTime dateTo, string name)
		{
			var dialog = new SaveFileDialog {
				OverwritePrompt = true
			};
			if (!DialogUtils.GetTalvitiaFile(dialog)) {
				return;
			}

			try {
				// The chosen file is deleted first, so Create starts from an empty path even when
				// the user picked an existing file and confirmed the overwrite. An IOException
				// from the delete, the create or the startup is shown as a message, and the start
				// screen stays open.
				System.IO.File.Delete(dialog.FileName);
				Database.Instance.Create(dialog.FileName, dateFrom, dateTo, name, PrintLanguage.Code);
				Services.StartLocal();
				ShowMainWindow();
			} catch (IOException x) {
				System.Windows.Forms.MessageBox.Show(ExceptionMessageHelpers.OpenFileFailure(x), Properties.Resources.Error);
			}
		}

		public void ConnectToServer(string ipAddress)
		{
			Services.ConnectToServer(ipAddress);
			ShowMainWindow();
		}

		private void ConnectStopwatch()
		{
			// A connection is made only when the checkbox is set and the address is non-empty.
			if (ConnectNetworkStopwatch && !string.IsNullOrEmpty(StopwatchAddress)) {
				Services.ConnectStopwatch(StopwatchAddress);
			}
		}

		public void SetLanguage(string lang)
		{
			// Sets the culture for both resource lookup and the current thread's UI, so strings
			// fetched later on this thread use the new language.
			Agility.Properties.Resources.Culture = new CultureInfo(lang);
			Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(lang);
		}

		public void OpenFile()
		{
			var dialog = new OpenFileDialog {
				CheckFileExists = true
			};
			if (!DialogUtils.GetTalvitiaFile(dialog)) {
				return;
			}

			try {
				// An IOException from database init or local startup leaves this screen open and
				// shows an error message.
				StartWithFile(dialog.FileName);
			} catch (IOException x) {
				System.Windows.Forms.MessageBox.Show(ExceptionMessageHelpers.OpenFileFailure(x), Properties.Resources.Error);
			}
		}

		public void StartWithFile(string fileName)
		{
			Database.Instance.Init(fileName);
			Services.StartLocal();
			ShowMainWindow();
		}

		private void ShowMainWindow()
		{
			ConnectStopwatch();
			var main = new MainViewModel();
			WindowManagementProvider.WindowManager.ShowWindow(main);
			TryClose();
		}
	}
}
