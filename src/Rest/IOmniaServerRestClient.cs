/*
 * Contract for asynchronously posting a list of alarms for one asset, given as a string and an
 * AssetType.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Rest.Model;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Rest
{
    public interface IOmniaServerRestClient
    {
        Task PostAlarmAsync(string asset, AssetType type, List<Alarm> alarms);
    }
}
