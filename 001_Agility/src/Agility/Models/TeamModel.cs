/*
 * Describes one handler-and-dog team as a Teams row, also read from CSV through the CsvField
 * names. Display names and the spacing key are derived on each read. Attendance is a per-day bit
 * mask kept in Present and edited through IsPresent and SetPresent.
 */
using System;
using System.ComponentModel;
using Agility.Models.Interfaces;
using static Agility.Network.Services;
using Agility.Utility.Converters;
using Agility.Utility.Enums;
using CsvHelper.Configuration;
using Newtonsoft.Json;
using PetaPoco;

namespace Agility.Models
{
    [TableName("Teams")]
    [System.Serializable]
    public class TeamModel : IHasId, ICanBeSpaced, IDatabaseOps, ICloneable
    {
        /// <summary>
        /// Fields marked Ignore for CSV are set by the program, not by an import.
        /// </summary>
        [CsvField(Ignore = true)]
        public long StartNum { set; get; }

        [CsvField(Name = "book")]
        public string BookNumber { set; get; } = "";

        [CsvField(Name = "first_name")]
        public string HandlerName { set; get; } = "";

        [CsvField(Name = "surname")]
        public string HandlerSurname { set; get; } = "";

        [CsvField(Name = "dog_name")]
        public string DogName { set; get; } = "";

        [CsvField(Name = "kennel")]
        public string DogKennel { set; get; } = "";

        [CsvField(Name = "breed")]
        public string DogBreed { set; get; } = "";

        [CsvField(Name = "dog_nickname")]
        public string DogNick { set; get; } = "";

        [CsvField(Name = "note")]
        public string Note { set; get; } = "";

        /// <summary>
        /// IsCzech compares against this default without regard to case.
        /// </summary>
        [CsvField(Name = "country")]
        public string Country { set; get; } = "CZ"; // Default is Czech Republic
        [CsvField(Ignore = true)]
        public long SquadId { set; get; }

        [CsvField(Name = "category")]
        public Category Category { set; get; }

        /// <summary>
        /// A team with no size value in the CSV falls back to Size.S.
        /// </summary>
        [CsvField(Name = "size", Default = Size.S)]
        public Size Size { set; get; }

        [CsvField(Ignore = true)]
        public long Present { set; get; }

        [CsvField(Name = "paid")]
        [TypeConverter(typeof(LongFloatConverter))]
        public long Paid { set; get; }

        [CsvField(Name = "ka_member")]
        [TypeConverter(typeof(ExtendedBoolStringConverter))]
        public bool ClubMember { set; get; }

        [CsvField(Name = "osa")]
        public string Osa { set; get; } = "";

        [CsvField(Ignore = true)]
        public bool Confirmed { set; get; }

        [CsvField(Ignore = true)]
        public long Registered { set; get; }

        [CsvField(Ignore = true)]
        public long Id { set; get; }

        [CsvField(Ignore = true)]
        public long SquadOrder { set; get; }

        [Ignore]
        [CsvField(Ignore = true)]
        public SquadModel Squad { set; get; }

        [Ignore, JsonIgnore, CsvField(Ignore = true)]
        public string HandlerFullName => $"{HandlerName} {HandlerSurname}";

        /// <summary>
        /// With dog "Rex" and kennel "Alfa", no nickname gives "Rex Alfa", and nickname "Bo" gives
        /// Rex Alfa - "Bo". Only the empty string counts as no nickname.
        /// </summary>
        [Ignore, JsonIgnore, CsvField(Ignore = true)]
        public string DogFullName => DogNick == ""
            ? $"{DogName} {DogKennel}"
            : $"{DogName} {DogKennel} - \"{DogNick}\"";

        /// <summary>
        /// Teams with the same handler full name share a spacing key; IgnoreForSpacing being false
        /// keeps every team in spacing.
        /// </summary>
        [Ignore, CsvField(Ignore = true)]
        public string SpacingCondition => HandlerFullName;
        [Ignore, CsvField(Ignore = true)]
        public bool IgnoreForSpacing => false;

        [Ignore, JsonIgnore, CsvField(Ignore = true)]
        public bool IsCzech => string.Equals(Country, "CZ", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Makes a shallow copy: the clone shares the same Squad object and keeps the Id.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        public void Save() { Client.SaveTeam(this); }
        public void Destroy() { Client.DestroyTeam(this); }

        #region Present

        /// <summary>
        /// Day 1 maps to bit 0, so day 3 gives 4; RunModel.PresenceMask uses the same layout.
        /// </summary>
        private static int DayMask(int day)
        {
            return 1 << (day - 1);
        }

        public bool IsPresent(int day) { return (DayMask(day) & Present) != 0; }
        public void SetPresent(int day, bool value)
        {
            // With Present 1, SetPresent(3, true) gives 5, and SetPresent(1, false) then gives 4.
            // The ~ turns the int mask negative, which widens to a long with all high bits set, so
            // only the chosen day's bit is cleared.
            if (value) Present |=  DayMask(day);
            else       Present &= ~DayMask(day);
        }

        #endregion
    }
}
