// Stand-in for JsonFx.Json's JsonReader (the Unity asset JsonFx): reads JSON text into objects
// by handing on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace JsonFx.Json
{
    public class JsonReader
    {
        public static T Deserialize<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value);
        }
    }
}
