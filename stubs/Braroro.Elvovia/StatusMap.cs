// Stand-in for the maker's framework (Braroro.Elvovia.TC.Libs.StatusMap and .Memory), which no registry serves:
// the assets of the JSON file named by the setting StatusMap:AssetsFile (an array of assets), read at each call.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Braroro.Elvovia.TC.Libs.DataModels;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;

namespace Braroro.Elvovia.TC.Libs.StatusMap
{
    public interface IAssetStatusMap
    {
        IEnumerable<Asset> GetAll(AssetType type);

        /// <summary>The asset of that uid; null when the map has none.</summary>
        Asset Get(string uid);
    }

    public interface IStatusMap
    {
        IAssetStatusMap Asset { get; }
    }
}

namespace Braroro.Elvovia.TC.Libs.StatusMap.Memory
{
    public class MemoryStatusMap : IStatusMap, IAssetStatusMap
    {
        private readonly string file;

        public MemoryStatusMap(IConfiguration configuration)
        {
            file = configuration["StatusMap:AssetsFile"];
        }

        public IAssetStatusMap Asset => this;

        public IEnumerable<Asset> GetAll(AssetType type) => Load().Where(a => a.Type == type).ToList();

        public Asset Get(string uid) => Load().FirstOrDefault(a => a.Uid == uid);

        private List<Asset> Load() => JsonConvert.DeserializeObject<List<Asset>>(File.ReadAllText(file));
    }
}
