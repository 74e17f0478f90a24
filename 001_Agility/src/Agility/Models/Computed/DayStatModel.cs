/*
 * Counts entries per size and category pair, with helpers that sum the counts over all pairs, one
 * size or one category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agility.Utility.Enums;

namespace Agility.Models.Computed
{
    public class DayStatModel : Dictionary<Tuple<Size, Category>, int>
    {
        public DayStatModel(IDictionary<Tuple<Size, Category>, int> dictionary) : base(dictionary) { }

        #region Wrappers

        public int Total => this.Sum(k => k.Value);

        public int TotalForSize(Size size) => this.Where(k => k.Key.Item1 == size).Sum(k => k.Value);

        public int TotalForCategory(Category category) => this.Where(k => k.Key.Item2 == category).Sum(k => k.Value);

        /// <summary>
        /// Dictionary keys are unique, so at most one entry matches; an absent pair gives 0.
        /// </summary>
        public int TotalForSizeAndCategory(Size size, Category category) =>
            this.Where(k => k.Key.Item1 == size && k.Key.Item2 == category).Select(x => x.Value).FirstOrDefault();

        #endregion
    }
}
