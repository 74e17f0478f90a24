/*
 * Holds the competition-wide settings row; the two [Ignore] members are computed on each read and
 * are not mapped to a table column.
 */
using System;
using System.Globalization;
using Agility.Models.Interfaces;
using PetaPoco;

namespace Agility.Models
{
    [TableName("Params")]
    public class ParamsModel : IHasId
    {
        public string CompetitionName { get; set; }
        public string PrintLanguage { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public long Id { get; set; }

        [Ignore]
        public CultureInfo PrintCulture => CultureInfo.GetCultureInfo(PrintLanguage);

        /// <summary>
        /// Counts both end days, so a DateTo two days after DateFrom gives 2 + 1 = 3.
        /// </summary>
        [Ignore]
        public int Days => (DateTo - DateFrom).Days+1;
    }
}
