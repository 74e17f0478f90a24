/*
 * Lets one editor work on a single run or on several runs at once. Each nullable property reads
 * back a value only when every wrapped run agrees, and null otherwise. Writing null leaves all
 * runs untouched, while any other value is written to every run. Save and Destroy pass on to the
 * wrapped RunModel objects, which are the caller's own objects and are changed in place.
 */
using Agility.Utility.Enums;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Agility.Models
{
    public class RunEditViewModelData
    {
        /// <summary>
        /// Holds the caller's RunModel objects themselves; FirstWrappedModel needs at least one of
        /// them.
        /// </summary>
        readonly List<RunModel> _runs;

        public RunEditViewModelData(RunModel run)
        {
            _runs = new List<RunModel> { run };
        }

        public RunEditViewModelData(IEnumerable<RunModel> runs)
        {
            _runs = runs.ToList();
        }

        /// <summary>
        /// Compares with default equality: days 1,1,1 give 1, days 1,2 give null, and an empty list
        /// also gives null.
        /// </summary>
        Nullable<T> ValueIfSingle<T>(Func<RunModel, T> getter) where T : struct
        {
            var distinct = _runs.Select(getter).Distinct();
            return distinct.Count() == 1 ? distinct.First() : default(Nullable<T>);
        }

        /// <summary>
        /// Strings compare by value; if every run holds null, the single distinct value is null and
        /// so is the result.
        /// </summary>
        T ReferenceIfSingle<T>(Func<RunModel, T> getter) where T : class
        {
            var distinct = _runs.Select(getter).Distinct();
            return distinct.Count() == 1 ? distinct.First() : default(T);
        }

        /// <summary>
        /// A null value, as read back from runs that differ, is ignored, so saving a mixed
        /// selection keeps each run's own value.
        /// </summary>
        void SetAllValues<T>(Action<RunModel, T> setter, Nullable<T> value) where T : struct
        {
            if (!value.HasValue) { return; }
            _runs.ForEach(r => setter(r, value.Value));
        }

        void SetAllValues<T>(Action<RunModel, T> setter, T value) where T : class
        {
            // An empty string is not null and so is written to every run.
            if(value == null)
            {
                return;
            }

            _runs.ForEach(r => setter(r, value));
        }

        /// <summary>
        /// True for an empty list as well.
        /// </summary>
        public bool IsNew => _runs.All(r => r.IsNew);

        public Category? Category
        {
            get { return ValueIfSingle(r => r.Category); }
            set { SetAllValues((r, v) => r.Category = v, value); }
        }

        public int? Day
        {
            get { return ValueIfSingle(r => r.Day); }
            set { SetAllValues((r, v) => r.Day = v, value); }
        }

        public string FullName => ReferenceIfSingle(r => r.FullName);

        public long? Hurdles
        {
            get { return ValueIfSingle(r => r.Hurdles); }
            set { SetAllValues((r, v) => r.Hurdles = v, value); }
        }

        /// <summary>
        /// With several runs the Ids differ, so the getter gives null and setting that null back
        /// changes nothing.
        /// </summary>
        public long? Id
        {
            get { return ValueIfSingle(r => r.Id); }
            set { SetAllValues((r, v) => r.Id = v, value); }
        }

        public string Judge
        {
            get { return ReferenceIfSingle(r => r.Judge); }
            set { SetAllValues((r, v) => r.Judge = v, value); }
        }

        public float? Length
        {
            get { return ValueIfSingle(r => r.Length); }
            set { SetAllValues((r, v) => r.Length = v, value); }
        }

        public float? MaxTime
        {
            get { return ValueIfSingle(r => r.MaxTime); }
            set { SetAllValues((r, v) => r.MaxTime = v, value); }
        }

        public float? MinSpeed
        {
            get { return ValueIfSingle(r => r.MinSpeed); }
            set { SetAllValues((r, v) => r.MinSpeed = v, value); }
        }

        public string Name
        {
            get { return ReferenceIfSingle(r => r.Name); }
            set { SetAllValues((r, v) => r.Name = v, value); }
        }

        public bool? PointEO
        {
            get { return ValueIfSingle(r => r.PointEO); }
            set { SetAllValues((r, v) => r.PointEO = v, value); }
        }

        public string PointPattern
        {
            get { return ReferenceIfSingle(r => r.PointPattern); }
            set { SetAllValues((r, v) => r.PointPattern = v, value); }
        }

        public bool? PointRanked
        {
            get { return ValueIfSingle(r => r.PointRanked); }
            set { SetAllValues((r, v) => r.PointRanked = v, value); }
        }

        public RunSize? Size
        {
            get { return ValueIfSingle(r => r.Size); }
            set { SetAllValues((r, v) => r.Size = v, value); }
        }

        public bool? Squads
        {
            get { return ValueIfSingle(r => r.Squads); }
            set { SetAllValues((r, v) => r.Squads = v, value); }
        }

        public RunStyle? Style
        {
            get { return ValueIfSingle(r => r.Style); }
            set { SetAllValues((r, v) => r.Style = v, value); }
        }

        public float? Time
        {
            get { return ValueIfSingle(r => r.Time); }
            set { SetAllValues((r, v) => r.Time = v, value); }
        }

        public bool? TimeCalc
        {
            get { return ValueIfSingle(r => r.TimeCalc); }
            set { SetAllValues((r, v) => r.TimeCalc = v, value); }
        }

        public RunVariant? Variant
        {
            get { return ValueIfSingle(r => r.Variant); }
            set { SetAllValues((r, v) => r.Variant = v, value); }
        }

        public bool? IncludeInMultiCompetitionSums
        {
            get { return ValueIfSingle(r => r.IncludeInMultiCompetitionSums); }
            set { SetAllValues((r, v) => r.IncludeInMultiCompetitionSums = v, value); }
        }

        public int WrappedCount => _runs.Count;

        public RunModel FirstWrappedModel => _runs.First();

        /// <summary>
        /// Deletes only when exactly one run is wrapped; with a multi-run selection it does
        /// nothing.
        /// </summary>
        public void Destroy()
        {
            if (WrappedCount == 1)
            {
                FirstWrappedModel.Destroy();
            }
        }

        public void Save()
        {
            _runs.ForEach(r => r.Save());
        }
    }
}
