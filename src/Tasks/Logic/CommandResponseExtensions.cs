/*
 * Converts command responses between the API model and the database model in both directions,
 * copying the fields one to one and tagging records with a source task on the way in. Parameter
 * values are serialized with ObjectSerializer when stored and deserialized when read back.
 */
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Abstractions.Data;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Data.Models;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Utility;
using System.Collections.Generic;
using System.Linq;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tasks.Logic
{
    static class CommandResponseExtensions
    {
        /// <summary>
        /// Every record needs a non-null Parameters collection, because Select on null throws. The
        /// list is built eagerly, so the result does not depend on later changes to the source.
        /// </summary>
        public static List<CommandResponse> ToCommandResponses(this IEnumerable<CommandResponseDb> responses)
        {
            var commandResponses = responses.Select(c => new CommandResponse()
            {
                UId = c.Uid,
                Message = c.Message,
                Status = c.ResponseStatusType,
                Parameters = c.Parameters.Select(p => new Parameter
                {
                    Key = p.Key,
                    Value = ObjectSerializer.Deserialize(p.Value)
                }).ToList()
            }).ToList();

            return commandResponses;
        }

        /// <summary>
        /// Each response is mapped separately with the same source, so the output has the same
        /// count and order as the input.
        /// </summary>
        public static List<CommandResponseDb> ToCommandResponsesDb(this IEnumerable<CommandResponse> responses, SourceTask source) 
            => responses.Select(a => a.ToCommandResponseDb(source)).ToList();

        /// <summary>
        /// SourceTask comes from the caller, not the response, so storing the same response for two
        /// sources yields two distinct records.
        /// </summary>
        public static CommandResponseDb ToCommandResponseDb(this CommandResponse response, SourceTask source)
            => new CommandResponseDb()
            {
                Uid = response.UId,
                Message = response.Message,
                ResponseStatusType = response.Status,
                SourceTask = source,

                Parameters = response.Parameters.Select(p => new CommandResponseParameterDb()
                {
                    Key = p.Key,
                    Value = ObjectSerializer.Serialize(p.Value)
                }).ToList()
            };
    }
}
