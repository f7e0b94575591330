// Stand-in for the Easy Save 2 asset's ES2 class (not its code): values kept in real files under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

// A key "file?a=b&tag=name" (or "file&tag=name") names the tag "name" inside "file"; other parameters
// (encrypt, password) are ignored. A plain key is a file of its own (stored under the empty tag).
// A file holds: entry count, then per entry its tag and the bytes of its value.
public static class ES2
{
    public static void Save<T>(T data, string key) { Put(key, w => w.Write<T>(data)); }
    public static void Save<T>(T[] data, string key) { Put(key, w => w.Write<T[]>(data)); }
    public static void Save<T>(List<T> data, string key) { Put(key, w => w.Write<List<T>>(data)); }

    public static void Save2DArray<T>(T[,] data, string key)
    {
        Put(key, w => {
            w.Write<int>(data.GetLength(0));
            w.Write<int>(data.GetLength(1));
            foreach (T item in data) w.Write<T>(item);   // row-major: [0,0], [0,1], ...
        });
    }

    public static T Load<T>(string key) { return Get(key).Read<T>(); }
    public static T[] LoadArray<T>(string key) { return Get(key).Read<T[]>(); }
    public static List<T> LoadList<T>(string key) { return Get(key).Read<List<T>>(); }

    public static T[,] Load2DArray<T>(string key)
    {
        ES2Reader r = Get(key);
        T[,] result = new T[r.Read<int>(), r.Read<int>()];
        for (int x = 0; x < result.GetLength(0); x++)
            for (int y = 0; y < result.GetLength(1); y++)
                result[x, y] = r.Read<T>();
        return result;
    }

    public static bool Exists(string key)
    {
        Parse(key, out string path, out string tag);
        return ReadFile(path).ContainsKey(tag);
    }

    public static void Delete(string key)
    {
        Parse(key, out string path, out string tag);
        if (tag.Length == 0) {
            if (File.Exists(path)) File.Delete(path);
            return;
        }
        Dictionary<string, byte[]> entries = ReadFile(path);
        if (entries.Remove(tag)) WriteFile(path, entries);
    }

    static void Put(string key, Action<ES2Writer> write)
    {
        Parse(key, out string path, out string tag);
        MemoryStream ms = new MemoryStream();
        using (BinaryWriter bw = new BinaryWriter(ms, Encoding.UTF8, true)) {
            write(new ES2Writer(bw));
        }
        Dictionary<string, byte[]> entries = ReadFile(path);
        entries[tag] = ms.ToArray();
        WriteFile(path, entries);
    }

    static ES2Reader Get(string key)
    {
        Parse(key, out string path, out string tag);
        if (!ReadFile(path).TryGetValue(tag, out byte[] bytes))
            throw new Exception("ES2: no data saved at key \"" + key + "\"");
        return new ES2Reader(new BinaryReader(new MemoryStream(bytes), Encoding.UTF8));
    }

    static void Parse(string key, out string path, out string tag)
    {
        int cut = key.IndexOfAny(new[] { '?', '&' });
        string file = cut < 0 ? key : key.Substring(0, cut);
        tag = string.Empty;
        if (cut >= 0) {
            foreach (string part in key.Substring(cut + 1).Split('&')) {
                if (part.StartsWith("tag=")) tag = part.Substring(4);
            }
        }
        path = Path.Combine(UnityEngine.Application.persistentDataPath, file);
    }

    static Dictionary<string, byte[]> ReadFile(string path)
    {
        Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
        if (!File.Exists(path)) return entries;
        using (BinaryReader br = new BinaryReader(File.OpenRead(path), Encoding.UTF8)) {
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++) {
                string tag = br.ReadString();
                entries[tag] = br.ReadBytes(br.ReadInt32());
            }
        }
        return entries;
    }

    static void WriteFile(string path, Dictionary<string, byte[]> entries)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (BinaryWriter bw = new BinaryWriter(File.Create(path), Encoding.UTF8)) {
            bw.Write(entries.Count);
            foreach (KeyValuePair<string, byte[]> e in entries) {
                bw.Write(e.Key);
                bw.Write(e.Value.Length);
                bw.Write(e.Value);
            }
        }
    }
}
