// Stand-in for the Unity engine API (UnityEngine): Time, Debug, Application, Input, Physics, Camera, Resources, WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class Debug
    {
        static string Text(object m) { return m == null ? "Null" : m.ToString(); }
        public static void Log(object message) { Console.WriteLine("[log] " + Text(message)); }
        public static void LogWarning(object message) { Console.WriteLine("[warning] " + Text(message)); }
        public static void LogError(object message) { Console.WriteLine("[error] " + Text(message)); }
    }

    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Unknown = 42 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static void Quit() { Engine.quitRequested = true; }
        public static SystemLanguage systemLanguage
        {
            // The language comes from the GAME_LANGUAGE variable and is only ever Chinese or
            // English, unlike Unity, which reads the system language.
            get { return Environment.GetEnvironmentVariable("GAME_LANGUAGE") == "Chinese" ? SystemLanguage.Chinese : SystemLanguage.English; }
        }
        public static NetworkReachability internetReachability
        {
            get
            {
                // Reachability comes from GAME_NETWORK, not the device; anything but "lan" or
                // "carrier", unset included, gives NotReachable.
                var n = Environment.GetEnvironmentVariable("GAME_NETWORK");
                return n == "lan" ? NetworkReachability.ReachableViaLocalAreaNetwork
                    : n == "carrier" ? NetworkReachability.ReachableViaCarrierDataNetwork : NetworkReachability.NotReachable;
            }
        }
        public static string persistentDataPath
        {
            get
            {
                // The folder is GAME_SAVE_DIR or a save folder in the working directory, created
                // on each read.
                var p = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), "save");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static void LoadLevel(int index) { Engine.LoadLevel(index); }
        public static int loadedLevel { get { return Engine.levelIndex; } }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319, Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        public static bool GetKeyUp(KeyCode key) { return Engine.up.Contains(key); }
    }

    public struct RaycastHit
    {
        public float distance;
    }

    public static class Physics
    {
        // Screen space is world xy: a ray hits every active, enabled collider whose bounds hold its x,y.
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            var l = new List<RaycastHit>();
            foreach (var c in Engine.Find<Collider>())
            {
                var b = c.bounds;
                if (c.enabled && b.ContainsXY(ray.origin))
                    l.Add(new RaycastHit { distance = b.min.z - ray.origin.z });
            }
            l.Sort((a, b) => a.distance.CompareTo(b.distance));
            return l.ToArray();
        }
        public static bool Raycast(Ray ray) { return RaycastAll(ray).Length > 0; }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// The first enabled Camera is returned, unlike Unity, which looks for a camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main { get { foreach (var c in Engine.Find<Camera>()) if (c.en) return c; return null; } }
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(new Vector3(position.x, position.y, transform.position.z), Vector3.forward); }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Engine.Load(path); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            var o = Engine.Load(path);
            if (o == null || systemTypeInstance.IsInstanceOfType(o)) return o;
            var g = o as GameObject ?? (o is Component ? ((Component)o).gameObject : null);
            if (g == null) return null;
            return systemTypeInstance == typeof(GameObject) ? g : g.GetComponent(systemTypeInstance);
        }
        /// <summary>
        /// The load runs at once and the request is already done, unlike Unity, where it finishes
        /// later.
        /// </summary>
        public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { asset = Load(path), isDone = true }; }
    }

    public class TextAsset : Object
    {
        public TextAsset() { }
        public byte[] bytes { get; internal set; }
        public string text { get { return new StreamReader(new MemoryStream(bytes)).ReadToEnd(); } }
    }

    // A real HTTP GET; a coroutine that yields it resumes once the answer is in.
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task task;
        byte[] data;
        string err;
        public WWW(string url) { task = Get(url); }
        async Task Get(string u)
        {
            try
            {
                var r = await http.GetAsync(u).ConfigureAwait(false);
                data = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
            }
            catch (Exception e) { err = e.InnerException != null ? e.InnerException.Message : e.Message; }
        }
        internal bool Wait() { task.Wait(); return true; }
        public string error { get { return err; } }
        public byte[] bytes { get { Wait(); return data ?? new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public void Dispose() { }
    }
}
