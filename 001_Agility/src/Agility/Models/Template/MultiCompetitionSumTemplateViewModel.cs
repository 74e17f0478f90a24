/*
 * Extends the list template for sums and never prints a date. RunColumnTitlesGetter is called on
 * every read and must be set; a null result, or a null OverrideTitle, falls back to the base
 * titles.
 */
using System;
using System.Collections.Generic;
using Agility.Models.Computed;
using static Agility.Network.Services;

namespace Agility.Models.Template
{
    public class MultiCompetitionSumTemplateViewModel : ListTemplateViewModel<SinglesSumResultModel>
    {
        public override string Date => "";

        public override List<string> RunColumnTitles => RunColumnTitlesGetter() ?? base.RunColumnTitles;
        public Func<List<string>> RunColumnTitlesGetter { get; set; }

        public override string Title => OverrideTitle ?? base.Title;
        public string OverrideTitle { get; set; }
    }
}
