/*
 * Represents a squad row that owns a list of teams. Children exposes that same Teams list to
 * generic parent-child code without mapping it to a column or to JSON, and Save and Destroy go
 * through Client.
 */
using System.Collections.Generic;
using Agility.Models.Interfaces;
using static Agility.Network.Services;
using Newtonsoft.Json;
using PetaPoco;

namespace Agility.Models
{
    [TableName("Squads")]
    [System.Serializable]
    public class SquadModel : IHasId, IHasChildren<TeamModel>, IDatabaseOps
    {
        public List<TeamModel> Teams;

        public string Name { set; get; }
        public long Id { set; get; }

        [Ignore, JsonIgnore]
        public List<TeamModel> Children { get { return Teams; } set { Teams = value; } }

        public void Save() { Client.SaveSquad(this); }
        public void Destroy() { Client.DestroySquad(this); }
    }
}
