// Stands in for Unity's assets and storage: sprites, prefabs, the StreamingAssets folder and PlayerPrefs,
// all read from beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public int sortingOrder { get; set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

        // Takes the object out of the scene and keeps it as the prefab at that path.
        public static void Register(string path, GameObject prefab)
        {
            prefab.Unlist(false);
            prefabs[path] = prefab;
        }

        public static Object Load(string path) => prefabs.GetValueOrDefault(path);

        // A sprite is the file Resources/<path>.png beside the program, named after the file; null where it is missing.
        public static T Load<T>(string path) where T : Sprite, new() =>
            File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png")) ? new T { name = Path.GetFileName(path) } : null;
    }

    public static class Application
    {
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    }

    // Reads a local file at once; a missing file reads as no text, as a failed request does.
    public class WWW
    {
        public WWW(string url)
        {
            text = File.Exists(url) ? File.ReadAllText(url) : string.Empty;
        }

        public bool isDone => true;
        public string text { get; }
    }

    // Kept in a file beside the program, so that they survive a restart.
    public static class PlayerPrefs
    {
        static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        public static int GetInt(string key) => Read().GetValueOrDefault(key);

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> all = Read();
            all[key] = value;
            File.WriteAllLines(file, all.Select(pair => pair.Key + "=" + pair.Value));
        }

        static Dictionary<string, int> Read() => File.Exists(file)
            ? File.ReadAllLines(file).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
            : new Dictionary<string, int>();
    }
}
