using System;
using System.Data.SQLite;
using System.IO;
using Agility.Models;
using Agility.Network;
using Agility.Properties;
using Agility.Utility.Enums;
using Xunit;

// Database.Instance is one shared object, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Agility.Tests
{
    /// <summary>
    /// Jobs 1 and 2: create a competition, open a file of an older schema version.
    /// </summary>
    public class StartTests : IDisposable
    {
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tal");

        public void Dispose()
        {
            Services.Finish();
            File.Delete(_file);
        }

        [Fact]
        public void NewCompetitionIsCreatedAndReadBackThroughClient()
        {
            // StartViewModel.NewCompetition after its file dialog.
            Database.Instance.Create(_file, new DateTime(2024, 5, 4), new DateTime(2024, 5, 5), "Spring Cup", "cs");
            Services.StartLocal();

            var p = Services.Client.GetParams();
            Assert.Equal("Spring Cup", p.CompetitionName);
            Assert.Equal(new DateTime(2024, 5, 4), p.DateFrom);
            Assert.Equal("cs", p.PrintLanguage);
            Assert.Equal(new[] { 1, 2 }, Services.Client.Days);
        }

        [Fact]
        public void OlderFileIsUpgradedWhenOpened()
        {
            // A version-1 file: the schema resource, one competition and one run.
            using (var c = new SQLiteConnection("Data Source = " + _file))
            {
                c.Open();
                new SQLiteCommand(Resources.schema, c).ExecuteNonQuery();
                var insert = new SQLiteCommand("insert into Params (CompetitionName, DateFrom, DateTo) values (@name, @date, @date);" +
                                               "insert into Runs (Day, Name, Size) values (1, @run, 0);", c);
                insert.Parameters.AddWithValue("@name", "Old Cup");
                insert.Parameters.AddWithValue("@date", "2019-06-01");
                insert.Parameters.AddWithValue("@run", "Jumping");
                insert.ExecuteNonQuery();
            }

            // StartViewModel.StartWithFile.
            Database.Instance.Init(_file);
            Services.StartLocal();

            Assert.Equal("en", Services.Client.GetParams().PrintLanguage);
            var run = Assert.Single(Services.Client.GetRuns());
            Assert.True(run.IncludeInMultiCompetitionSums);
            // Columns of later versions are there: a team with a note and club membership saves.
            new TeamModel { HandlerName = "Eva", DogName = "Rex", Size = Size.M, Present = 1, ClubMember = true, Note = "vet ok" }.Save();
            var team = Assert.Single(Services.Client.GetTeams());
            Assert.Equal("vet ok", team.Note);
            Assert.True(team.ClubMember);
        }
    }
}
