/*
 * Holds a named material with a numeric value and converts it to and from JSON through the
 * library's JsonSerializer; ToString yields that same JSON.
 */
using System.Runtime.Serialization;

using CoreLibrary.Utils;


namespace CoreLibrary
{
    [DataContract]
    public class Material
    {
        [DataMember] public string Id;
        [DataMember] public string Title;
        [DataMember] public double Value;

        public override string ToString()
        {
            return Serialize(this);
        }

        public static string Serialize(Material data)
        {
            return JsonSerializer.Serialize(data);
        }

        public static Material Deserialize(string data)
        {
            // Parse errors are marked handled by JsonSerializer, so malformed text does not throw
            // here.
            return JsonSerializer.Deserialize<Material>(data);
        }
    }
}
