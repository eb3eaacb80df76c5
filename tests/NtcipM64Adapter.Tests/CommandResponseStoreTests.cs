/*
 * Stores the same list of command responses twice, each time through a fresh repository over a
 * SQLite file in a temporary folder, then reads them back through a third repository. It checks
 * that each UId comes back once and only under the task it was stored for. Status, parameter key
 * and parameter value must survive the round trip, including a byte array and a dictionary.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Data;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Data.Models;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tasks.Logic;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tests
{
    public class CommandResponseStoreTests
    {
        [Fact]
        public void StoredResponsesComeBackFromTheDatabaseWithTheirValuesOncePerUid()
        {
            var folder = Directory.CreateTempSubdirectory("ntcip-m64-store-").FullName;
            var settings = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["ConnectionStrings:NtcipM64Adapter"] = $"Data Source={Path.Combine(folder, "adapter.db")}",
            }).Build();
            // One value of each kind the store must round-trip: bool, int, string, bytes and a
            // dictionary. Value i becomes response c{i} with key k{i}.
            var values = new object[] { true, 42, "Lane 1", new byte[] { 0, 0xFF }, new Dictionary<string, int> { ["globalTime"] = 7 } };
            var responses = values.Select((v, i) => new CommandResponse($"c{i}", null, ResponseStatusType.Executed, new Parameter($"k{i}", v)))
                .Append(new CommandResponse("refused", null, ResponseStatusType.NotExecutable, null)).ToList();
            try
            {
                new CommandResponseDbRepository(new NtcipM64AdapterDbContext(settings)).Store(responses, SourceTask.TaskConfigurator);
                // Storing the same UIds a second time must not add rows, or the UId and status
                // comparison below finds duplicates.
                new CommandResponseDbRepository(new NtcipM64AdapterDbContext(settings)).Store(responses, SourceTask.TaskConfigurator);

                var repository = new CommandResponseDbRepository(new NtcipM64AdapterDbContext(settings));
                var read = repository.Get(SourceTask.TaskConfigurator).ToCommandResponses().OrderBy(r => r.UId).ToList();

                Assert.Empty(repository.Get(SourceTask.TaskCommand));
                Assert.Equal(responses.Select(r => (r.UId, r.Status)).OrderBy(r => r.UId), read.Select(r => (r.UId, r.Status)));
                Assert.Equal(values.Select((v, i) => $"k{i}"), read.SelectMany(r => r.Parameters).Select(p => p.Key));
                Assert.Equal(values, read.SelectMany(r => r.Parameters).Select(p => p.Value));
            }
            finally
            {
                // Pooled SQLite connections keep the database file open, and clearing the pools
                // lets the folder be deleted.
                SqliteConnection.ClearAllPools();
                Directory.Delete(folder, true);
            }
        }
    }
}
