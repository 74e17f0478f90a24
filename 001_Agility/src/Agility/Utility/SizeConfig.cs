/*
 * Holds the table that maps each run size class to the dog sizes admitted to it, the display order
 * of dog sizes, and which run sizes and categories to generate for a given run.
 */
using System.Collections.Generic;
using System.Linq;
using Agility.Models;
using Agility.Utility.Enums;

namespace Agility.Utility
{
    public static class SizeConfig
    {
        /// <summary>
        /// It is a public static field read by QueryBuilderExtensions, so any change to it affects
        /// every later size condition.
        /// </summary>
        public static Dictionary<RunSize, List<Size>> sizeMappings = new Dictionary<RunSize, List<Size>>
        {
            {RunSize.S, new List<Size> {Size.S}},
            {RunSize.M, new List<Size> {Size.M}},
            {RunSize.L, new List<Size> {Size.L}},
            {RunSize.XS, new List<Size> {Size.XS}},
            {RunSize.MedL, new List<Size> {Size.ML}},
            {RunSize.SM, new List<Size> {Size.S, Size.M}},
            {RunSize.ML, new List<Size> {Size.M, Size.L}},
            {RunSize.SML, new List<Size> {Size.XS, Size.S, Size.M, Size.ML, Size.L}},
            {RunSize.XSS, new List<Size> {Size.S, Size.XS}},
            {RunSize.MedLL, new List<Size> {Size.ML, Size.L}},
            {RunSize.MMedLL, new List<Size> {Size.M, Size.ML, Size.L}},
            {RunSize.XSSM, new List<Size> {Size.S, Size.XS, Size.M}}
        };

        /// <summary>
        /// A new list is built on each access, so callers may change their copy freely.
        /// </summary>
        public static List<Size> OrderedSizes => new List<Size> { Size.XS, Size.S, Size.M, Size.ML, Size.L };
        

        /// <summary>
        /// XS or MedL expands to five run sizes, one per single dog size; S, M or L expands to
        /// three; any other size, such as the combined classes, gives an empty list.
        /// </summary>
        public static List<RunSize> GetRunSizesToGenerate(RunModel run)
        {
            if (new List<RunSize> {RunSize.XS, RunSize.MedL}.Contains(run.Size))
            {
                return new List<RunSize> {RunSize.XS, RunSize.S, RunSize.M, RunSize.MedL, RunSize.L};
            }

            if (new List<RunSize> {RunSize.S, RunSize.M, RunSize.L}.Contains(run.Size))
            {
                return new List<RunSize> {RunSize.S, RunSize.M, RunSize.L};
            }

            return new List<RunSize>();
        }

        /// <summary>
        /// The run is not read; every run gives A1, A2 and A3.
        /// </summary>
        public static List<Category> GetRunCategoriesToGenerate(RunModel run)
        {
            return new List<Category> {Category.A1, Category.A2, Category.A3};
        }
    }
}
