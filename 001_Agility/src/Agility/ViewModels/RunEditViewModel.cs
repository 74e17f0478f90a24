/*
 * Edits one run, or several at once, through a RunEditViewModelData wrapper built over clones of
 * the run models. Each bound property forwards to the wrapper and returns early on an unchanged
 * value. Each also notifies itself and any derived properties, such as FullName, ShowableCategory
 * and IsTrial. Numeric fields arrive as text and are parsed and checked with the ValidatingScreen
 * helpers. Save writes the wrapper and can generate runs for other sizes. Destroy deletes a single
 * saved run with no results after confirmation.
 */
using System.Collections.Generic;
using System.Linq;
using Agility.Models;
using Agility.Network;
using Agility.Properties;
using Agility.Utility;
using Agility.Utility.Enums;
using Xceed.Wpf.Toolkit;

namespace Agility.ViewModels
{
    public class RunEditViewModel : ValidatingScreen
    {
        /// <summary>
        /// WrappedCount and FirstWrappedModel on this wrapper decide which single-run actions are
        /// allowed.
        /// </summary>
        private readonly RunEditViewModelData _run;

        public RunEditViewModel(RunViewModel run)
        {
            // The wrapper gets the result of Clone rather than the view model's own Run object.
            _run = new RunEditViewModelData((RunModel)run.Run.Clone());
        }

        public RunEditViewModel(IEnumerable<RunViewModel> runs)
        {
            _run = new RunEditViewModelData(runs.Select(r => (RunModel)r.Run.Clone()));
        }

        public override string DisplayName { get => Resources.EditRun; set { } }

        /// <summary>
        /// Rebuilt from JudgeData each time it is read.
        /// </summary>
        public List<string> Judges => JudgeData.Judges.Select(j => j.FullName).ToList();

        public string RunName
        {
            get => _run.Name;
            set
            {
                if (value == _run.Name)
                {
                    return;
                }

                _run.Name = value;
                NotifyOfPropertyChange(() => RunName);
                NotifyOfPropertyChange(() => FullName);
            }
        }

        public int? Day
        {
            get => _run.Day;
            set
            {
                if (value == _run.Day)
                {
                    return;
                }

                _run.Day = value;
                NotifyOfPropertyChange(() => Day);
            }
        }

        public RunSize? Size
        {
            get => _run.Size;
            set
            {
                if (value == _run.Size)
                {
                    return;
                }

                // Size feeds the full name and the set of other sizes that could be generated,
                // hence the extra notifications.
                _run.Size = value;
                NotifyOfPropertyChange(() => Size);
                NotifyOfPropertyChange(() => FullName);
                NotifyOfPropertyChange(() => CanGenerateRunsForOtherSizes);
            }
        }

        /// <summary>
        /// Derived from Variant, which is why the Variant setter also notifies IsTrial.
        /// </summary>
        public bool IsTrial => _run.Variant == RunVariant.Trials;

        public Category? Category
        {
            get => _run.Category;
            set
            {
                if (value == _run.Category)
                {
                    return;
                }

                _run.Category = value;
                NotifyOfPropertyChange(() => Category);
                NotifyOfPropertyChange(() => ShowableCategory);
                NotifyOfPropertyChange(() => FullName);
            }
        }

        public RunVariant? Variant
        {
            get => _run.Variant;
            set
            {
                if (value == _run.Variant)
                {
                    return;
                }

                _run.Variant = value;
                NotifyOfPropertyChange(() => Variant);
                NotifyOfPropertyChange(() => ShowableCategory);
                NotifyOfPropertyChange(() => IsTrial);
                NotifyOfPropertyChange(() => FullName);
            }
        }

        public RunStyle? Style
        {
            get => _run.Style;
            set
            {
                if (value == _run.Style)
                {
                    return;
                }

                _run.Style = value;
                NotifyOfPropertyChange(() => Style);
            }
        }


        public bool? TimeCalc
        {
            get => _run.TimeCalc;
            set
            {
                if (value == _run.TimeCalc)
                {
                    return;
                }

                _run.TimeCalc = value;
                NotifyOfPropertyChange(() => TimeCalc);
                NotifyOfPropertyChange(() => IsTimeCalc);
            }
        }

        /// <summary>
        /// An unset TimeCalc counts as false.
        /// </summary>
        public bool IsTimeCalc => _run.TimeCalc ?? false;

        public bool? Squads
        {
            get => _run.Squads;
            set
            {
                if (value == _run.Squads)
                {
                    return;
                }

                _run.Squads = value;
                NotifyOfPropertyChange(() => Squads);
            }
        }

        /// <summary>
        /// Empty when squads are unset, otherwise the translated form of the value.
        /// </summary>
        public string DisplaySquads => _run.Squads?.ToTranslatedString() ?? "";

        public bool? IncludeInMultiCompetitionSums
        {
            get => _run.IncludeInMultiCompetitionSums;
            set
            {
                if (value == _run.IncludeInMultiCompetitionSums)
                {
                    return;
                }

                _run.IncludeInMultiCompetitionSums = value;
                NotifyOfPropertyChange(() => IncludeInMultiCompetitionSums);
            }
        }

        public string Length
        {
            get => _run.Length.ToString();
            set
            {
                // ConvertAndValidateFloat parses the text and records a validation result, then
                // the non-negative rule is checked. A value such as "-2" fails that rule but still
                // reaches the store below as -2.
                var asFloat = ConvertAndValidateFloat(() => Length, value);
                Validate(() => Length, () => asFloat >= 0f);
                if (asFloat == _run.Length)
                {
                    return;
                }

                _run.Length = asFloat;
                NotifyOfPropertyChange(() => Length);
            }
        }

        public string Time
        {
            get => _run.Time.ToString();
            set
            {
                var asFloat = ConvertAndValidateFloat(() => Time, value);
                Validate(() => Time, () => asFloat >= 0f);
                if (asFloat == _run.Time)
                {
                    return;
                }

                _run.Time = asFloat;
                NotifyOfPropertyChange(() => Time);
            }
        }
        
        public string MaxTime
        {
            get => _run.MaxTime.ToString();
            set
            {
                var asFloat = ConvertAndValidateFloat(() => MaxTime, value);
                Validate(() => MaxTime, () => asFloat >= 0f);
                if (asFloat == _run.MaxTime)
                {
                    return;
                }

                _run.MaxTime = asFloat;
                NotifyOfPropertyChange(() => MaxTime);
            }
        }

        public string MinSpeed
        {
            get => _run.MinSpeed.ToString();
            set
            {
                var asFloat = ConvertAndValidateFloat(() => MinSpeed, value);
                Validate(() => MinSpeed, () => asFloat >= 0f);
                if (asFloat == _run.MinSpeed)
                {
                    return;
                }

                _run.MinSpeed = asFloat;
                NotifyOfPropertyChange(() => MinSpeed);
            }
        }

        public string Judge
        {
            get => _run.Judge;
            set
            {
                if (value == _run.Judge)
                {
                    return;
                }

                _run.Judge = value;
                NotifyOfPropertyChange(() => Judge);
            }
        }

        public string Hurdles
        {
            get => _run.Hurdles.ToString();
            set
            {
                // Parsed as a whole number, with no range check after it.
                var asLong = ConvertAndValidateLong(() => Hurdles, value);
                if (asLong == _run.Hurdles)
                {
                    return;
                }

                _run.Hurdles = asLong;
                NotifyOfPropertyChange(() => Hurdles);
            }
        }

        public bool? PointRanked
        {
            get => _run.PointRanked;
            set
            {
                // Switching point ranking sets PointEO to the same value and clears the pattern.
                // The pattern's validation state is then reset, so no old pattern or error carries
                // over.
                if (value == _run.PointRanked)
                {
                    return;
                }

                _run.PointRanked = value;
                _run.PointEO = value;
                _run.PointPattern = "";
                NotifyOfPropertyChange(() => PointRanked);
                NotifyOfPropertyChange(() => PointEO);
                NotifyOfPropertyChange(() => PointRankedAndNotEO);
                ResetValidationAndNotifyOfPropertyChange(() => PointPattern);
            }
        }

        public bool? PointEO
        {
            get => _run.PointEO;
            set
            {
                if (value == _run.PointEO)
                {
                    return;
                }

                _run.PointEO = value;
                _run.PointPattern = "";
                NotifyOfPropertyChange(() => PointEO);
                NotifyOfPropertyChange(() => PointRankedAndNotEO);
                ResetValidationAndNotifyOfPropertyChange(() => PointPattern);
            }
        }

        /// <summary>
        /// Null counts as false. For example, PointRanked true with PointEO null gives true, while
        /// PointEO true gives false.
        /// </summary>
        public bool? PointRankedAndNotEO => !(_run.PointEO ?? false) && (_run.PointRanked ?? false);

        public string PointPattern
        {
            get => _run.PointPattern;
            set
            {
                // Any edit to the pattern turns EO off. This happens before validation, and even
                // when the text equals the stored pattern.
                _run.PointEO = false;
                NotifyOfPropertyChange(() => PointEO);
                NotifyOfPropertyChange(() => PointRankedAndNotEO);
                // Valid points pattern is a non-empty sequence of at least two numbers, separated by commas, ending in a number and no comma.
                Validate(() => PointPattern,
                    () => System.Text.RegularExpressions.Regex.Match(value ?? "", @"^(\d+,)+\d+$").Success);

                if (value == _run.PointPattern)
                {
                    return;
                }

                _run.PointPattern = value;
                NotifyOfPropertyChange(() => PointPattern);
            }
        }
        
        /// <summary>
        /// The category text is shown only for trial runs, and other variants show an empty string.
        /// </summary>
        public string ShowableCategory => Variant == RunVariant.Trials ? _run.Category.ToString() : "";

        public string FullName => _run.FullName;

        /// <summary>
        /// Squads can be edited only while the run has not been saved.
        /// </summary>
        public bool CanEditSquads => _run.IsNew;

        public bool CanGenerateRunsForOtherSizes
        {
            // Requires one new run whose size has at least one other size listed by
            // SizeConfig.GetRunSizesToGenerate.
            get { return _run.IsNew && _run.WrappedCount == 1 && SizeConfig.GetRunSizesToGenerate(_run.FirstWrappedModel).Count > 0; }
        }
        
        /// <summary>
        /// Asks the server for results every time it is read. Short-circuiting means _run.Id.Value
        /// is reached only for a saved single run.
        /// </summary>
        public bool CanDestroy => !_run.IsNew && _run.WrappedCount == 1 && Network.Services.Client.GetResults(_run.Id.Value).Count == 0;

        public void Destroy()
        {
            if (!CanDestroy)
            {
                return;
            }

            // On Yes, the screen closes and then the run is destroyed. On No, nothing changes.
            if (MessageBox.Show(Resources.ReallyDeleteRun, Resources.Really, System.Windows.MessageBoxButton.YesNo)
                == System.Windows.MessageBoxResult.Yes)
            {
                Close();
                _run.Destroy();
            }
        }

        public void Cancel()
        {
            Close();
        }

        public void Save(bool allCategories)
        {
            // Saves first. When allCategories is set and exactly one run is wrapped, it asks the
            // server to generate runs from that run's model, then closes.
            _run.Save();

            if (allCategories && _run.WrappedCount == 1)
            {
                Network.Services.Client.GenerateRuns(_run.FirstWrappedModel);
            }
            
            Close();
        }

        /// <summary>
        /// Shared exit for Cancel, Save and Destroy.
        /// </summary>
        public void Close()
        {
            TryClose();
        }
    }
}
