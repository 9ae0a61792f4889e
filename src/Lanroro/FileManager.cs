using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Lanroro
{
    /// <summary>
    /// Loads data shipped in Resources. Despite the name nothing is encrypted: the file is read as
    /// it is.
    /// </summary>
    public static class FileManager
    {
        // [Serializable] classes are written field by field (public and private, [NonSerialized]
        // skipped, properties left out), and read into fresh lists, as the engine's serializer does.
        public static readonly JsonSerializerSettings settings = new JsonSerializerSettings {
            ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = false },
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static T LoadEncryptResourceObject<T>(string name)
        {
            return JsonConvert.DeserializeObject<T>(Resources.Load<TextAsset>(name).text, settings);
        }
    }

    /// <summary>
    /// MiniJSON-like parser: objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;,
    /// numbers long or double; bad text gives null.
    /// </summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            try {
                // Dates stay strings, as MiniJSON leaves them.
                return Convert(JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None }));
            } catch (JsonException) {
                return null;
            }
        }

        static object Convert(JToken t)
        {
            if (t is JObject)
                return ((JObject)t).Properties().ToDictionary(p => p.Name, p => Convert(p.Value));
            if (t is JArray)
                return t.Select(Convert).ToList();
            return ((JValue)t).Value;
        }

        /// <summary>
        /// The value under key, or null (the type's default) when the key is missing.
        /// </summary>
        public static TValue ValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key)
        {
            TValue value;
            dict.TryGetValue(key, out value);
            return value;
        }
    }

    /// <summary>
    /// Marks what happens to a carried battle item that is left unused when the stage ends.
    /// </summary>
    public enum items_carry_effect
    {
        nothing,
        add_at_end_round,
    }
}
