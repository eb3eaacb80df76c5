// Stand-in for the maker's framework (Braroro.Elvovia.Libs.Serialization, Braroro.Elvovia.TC.Libs.Json.Newtonsoft),
// which no registry serves: JSON over Newtonsoft.Json, with $type where a value's class is not its declared one.
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Braroro.Elvovia.Libs.Serialization
{
    public interface IJsonSerializer
    {
        string Serialize(object value);
    }
}

namespace Braroro.Elvovia.TC.Libs.Json.Newtonsoft
{
    public class NewtonsoftJsonSerializer : Braroro.Elvovia.Libs.Serialization.IJsonSerializer
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            Converters = { new StringEnumConverter() },
        };

        public string Serialize(object value) => JsonConvert.SerializeObject(value, Settings);

        /// <summary>A message as a queue holds it: with the $type of its class.</summary>
        internal static string ToMessage(object message) => JsonConvert.SerializeObject(message, typeof(object), Formatting.Indented, Settings);

        internal static object FromMessage(string json) => JsonConvert.DeserializeObject<object>(json, Settings);
    }
}
