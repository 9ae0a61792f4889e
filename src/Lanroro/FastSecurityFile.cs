using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Lanroro
{
    /// <summary>
    /// A save kept as plain JSON in Application.persistentDataPath (no cipher, despite the name). A
    /// missing file gives a new T.
    /// </summary>
    public class FastSecurityFile<T> where T : new()
    {
        string path;
        public T content;

        public FastSecurityFile(string name)
        {
            path = Path.Combine(Application.persistentDataPath, name);
            content = File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path), FileManager.settings) : new T();
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(content, FileManager.settings));
        }
    }
}
