/*
 * Serves as the shared base for printable templates. The constructor reads the competition
 * parameters from Client once, keeping at most the first five days, the print culture and the
 * competition name. Title and Tr look up resource strings in that culture, and subclasses supply
 * Date, Info and Reload.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static Agility.Network.Services;
using Agility.Properties;

namespace Agility.Models.Template
{
    public abstract class BaseTemplateViewModel
    {
        public Func<string> AdditionalInfoProvider { get; set; } = () => "";

        public BaseTemplateViewModel()
        {
            var p = Client.GetParams();

            Days = Client.Days.Take(5).ToList();
            Culture = p.PrintCulture;
            CompetitionName = p.CompetitionName;
        }

        public string TitleKey { get; set; }
        public virtual string Title => Resources.ResourceManager.GetString(TitleKey, Culture);
        public string Subtitle { get; set; }
        public virtual string Date { get; protected set; }
        public virtual string Info { get; }
        public virtual string CompetitionName { get; set; }
        public int DaysCount => Days.Count();
        public List<int> Days { get; }
        public bool AutoRefresh { get; set; }
        /// <summary>
        /// Calls the provider on each read; the default provider returns an empty string.
        /// </summary>
        public string AdditionalInfo => AdditionalInfoProvider();

        public abstract void Reload();

        public CultureInfo Culture { get; }
        public string Tr(string key) { return Resources.ResourceManager.GetString(key, Culture); }
    }
}
