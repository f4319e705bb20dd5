/*
 * Wraps Json.NET with the library's settings: output uses camel-case names, omits nulls and skips
 * reference loops, and parsing marks every error handled so that it does not throw.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;


namespace CoreLibrary.Utils
{
    public static class JsonSerializer
    {
        public static string Serialize(object data, bool pretty = false)
        {
            return JsonConvert.SerializeObject(data, new JsonSerializerSettings()
            {
                Formatting = pretty ? Formatting.Indented : Formatting.None,
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                NullValueHandling = NullValueHandling.Ignore,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            });
        }

        public static T Deserialize<T>(string data)
        {
            // No camel-case resolver is needed here because Json.NET matches member names
            // case-insensitively when reading.
            return JsonConvert.DeserializeObject<T>(data, new JsonSerializerSettings()
            {
                Error = (sender, args) => { args.ErrorContext.Handled = true; },
            });
        }
    }
}
