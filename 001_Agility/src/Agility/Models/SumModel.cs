using System.Collections.Generic;
using Agility.Models.Interfaces;
using static Agility.Network.Services;
using Agility.Utility.Enums;
using System.Linq;
using Newtonsoft.Json;
using PetaPoco;

namespace Agility.Models
{
    [TableName("Sums")]
    public class SumModel : IHasId, IHasChildren<RunModel>, IDatabaseOps
    {
        public List<RunModel> Runs;

        public long Id { set; get; }
        public bool Squads { set; get; }

        [Ignore, JsonIgnore]
        public List<RunModel> Children { get { return Runs; } set { Runs = value; } }

        /// <summary>
        /// Unlike FullName there is no space before the category, e.g. "Jump L + Agility LA3" for
        /// a closed run in category A3.
        /// </summary>
        public string RunNamesWithPlusSign() {
            return string.Join(" + ", Runs.Select(r => $"{r.Name} {r.Size.Description()}{(r.Variant == RunVariant.Closed ? r.Category.ToString() : "")}"));
        }

        public void Save() { Client.SaveSum(this); }
        public void Destroy() { Client.DestroySum(this); }
    }
}
