/*
 * Defines one competition run, stored as a Runs row. The members marked Ignore are derived for
 * display and left out of the table, JSON and CSV. Save and Destroy hand the run to the shared
 * Client.
 */
using System;
using System.ComponentModel;
using Agility.Models.Interfaces;
using static Agility.Network.Services;
using Agility.Utility;
using Agility.Utility.Converters;
using Agility.Utility.Enums;
using CsvHelper.Configuration;
using Newtonsoft.Json;
using PetaPoco;

namespace Agility.Models
{
    [TableName("Runs")]
    [PrimaryKey("Id")]
    public class RunModel : IHasId, ICloneable, IEquatable<RunModel>
    {
        public int Day { set; get; } = 1;
        public string Name { set; get; }
        public Category Category { set; get; }
        public RunSize Size { set; get; } = RunSize.S;
        public RunStyle Style { set; get; }
        public RunVariant Variant { set; get; } = RunVariant.Open;
        public bool Squads { set; get; }
        public bool TimeCalc { set; get; }
        public float Length { set; get; }
        public float Time { set; get; }
        public float MaxTime { set; get; }
        public float MinSpeed { set; get; }
        public string Judge { set; get; }
        public long Hurdles { set; get; }
        public string PointPattern { set; get; }
        public bool PointRanked { set; get; }
        public bool PointEO { set; get; }
        public bool IncludeInMultiCompetitionSums { get; set; } = true; // When creating a sum, this defaults to checked

        public long Id { set; get; }
        [Ignore, JsonIgnore, CsvField(Ignore = true)]
        public bool IsNew => (Id == 0);
        [Ignore, JsonIgnore, CsvField(Ignore = true)]
        public bool IsMultiSize => SizeConfig.sizeMappings[Size].Count > 1;
        [Ignore, JsonIgnore, CsvField(Ignore = true)]
        public string DisplayCategory => Variant == RunVariant.Closed ? Category.ToString() : "";
        [Ignore, JsonIgnore, CsvField(Ignore = true)]
        public string FullName => $"{Name} {Size.Description()} {DisplayCategory}";

        /// <summary>
        /// Uses one bit per day, the same layout as TeamModel.Present: Day 1 gives 1 and Day 3
        /// gives 4, so ANDing with a team's Present tests attendance on that day.
        /// </summary>
        public long PresenceMask()
        {
            return 1 << (Day - 1);
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Copies only the course and scoring settings; Day, Name, Category, Size, Style, Variant,
        /// Squads and Id keep their values.
        /// </summary>
        public void CopyParamsFrom(RunModel source)
        {
            TimeCalc = source.TimeCalc;
            Length = source.Length;
            Time = source.Time;
            MaxTime = source.MaxTime;
            MinSpeed = source.MinSpeed;
            Judge = source.Judge;
            Hurdles = source.Hurdles;
            PointPattern = source.PointPattern;
            PointRanked = source.PointRanked;
            PointEO = source.PointEO;
        }

        public override string ToString()
        {
            return FullName;
        }

        public void Save() { Client.SaveRun(this); }
        public void Destroy() { Client.DestroyRun(this); }
        /// <summary>
        /// Identity is the Id alone, so two unsaved runs with Id 0 compare equal, and a Clone
        /// equals its source.
        /// </summary>
        public bool Equals(RunModel other) { return Id == other.Id; }
    }
}
