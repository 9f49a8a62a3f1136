// Stand-in for JsonFx.Json's JsonWriter (the Unity asset JsonFx): writes objects as JSON text
// by handing on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace JsonFx.Json
{
    public class JsonWriter
    {
        public static string Serialize(object data)
        {
            return JsonConvert.SerializeObject(data);
        }
    }
}
