/*
 * Wraps JsonFx to turn JSON text, or a TextAsset loaded through Resources, into objects of a
 * requested type, and turns objects back into JSON.
 */
using JsonFx.Json;
using UnityEngine;

namespace UnityFrame.Utils
{
    public static class JsonUtil
    {
        public static T FromJson<T>(string json)
            where T : class
        {
            return JsonReader.Deserialize<T>(json);
        }

        public static T FromJsonFile<T>(string filePath)
            where T : class
        {
            // The path is relative to a Resources folder. If the asset is missing, textAsset is
            // null and the next line throws.
            var textAsset = Resources.Load(filePath) as TextAsset;
            var ret = FromJson<T>(textAsset.text);
            Resources.UnloadAsset(textAsset);
            return ret;
        }

        public static string ToJson(object obj)
        {
            return JsonWriter.Serialize(obj);
        }
    }
}
