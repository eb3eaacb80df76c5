/*
 * Adds repository queries that scope command responses by source task, and a Store that skips
 * responses whose Uid already exists for that source.
 */
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Abstractions.Data;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Data.Models;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Utility;
using System.Collections.Generic;
using System.Linq;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tasks.Logic
{
    static class RepositoryCommandResponseExtensions
    {
        public static List<CommandResponseDb> Get(this IRepository<CommandResponseDb> repository, SourceTask source)
            => repository.GetAll().Where(a => a.SourceTask == source).ToList();

        public static void Store(this IRepository<CommandResponseDb> repository, IEnumerable<CommandResponse> responses, SourceTask source)
            => repository.Create(responses.Where(c => !repository.Exist(c.UId, source)).ToCommandResponsesDb(source));

        public static bool Exist(this IRepository<CommandResponseDb> repository, string uid, SourceTask source) 
            => repository.GetAll().Any(a => a.Uid == uid && a.SourceTask == source);
    }
}
