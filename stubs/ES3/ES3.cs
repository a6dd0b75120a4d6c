// Stands in for Easy Save 3 (ES3, ES3File, ES3Settings): a typed key/value store kept as JSON files
// (Newtonsoft) under Application.persistentDataPath. ES3.* reads and writes the file on disk;
// an ES3File holds a copy in memory that Sync writes back. A file that is not a readable store
// throws when opened, as Easy Save does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public class ES3Settings
{
    public const string DefaultPath = "SaveFile.es3";

    public string path = DefaultPath;

    public ES3Settings()
    {
    }

    public ES3Settings(string path)
    {
        if (path != null)
        {
            this.path = path;
        }
    }

    /// <summary>The file on disk: path as given when absolute, else under persistentDataPath.</summary>
    public string FullPath
    {
        get
        {
            if (Path.IsPathRooted(path))
            {
                return path;
            }
            return Path.Combine(Application.persistentDataPath, path);
        }
    }
}

public static class ES3
{
    // ------------------------------------------------------------------
    // Save / Load

    public static void Save<T>(string key, T value, ES3Settings settings)
    {
        Dictionary<string, ES3Store.Entry> data = ES3Store.Read(settings);
        data[key] = ES3Store.ToEntry(value);
        ES3Store.Write(settings, data);
    }

    // ------------------------------------------------------------------
    // Exists / Delete / Copy

    public static bool KeyExists(string key, ES3Settings settings) { return ES3Store.Read(settings).ContainsKey(key); }

    public static void DeleteFile(string filePath) { DeleteFile(new ES3Settings(filePath)); }

    public static void DeleteFile(ES3Settings settings)
    {
        if (File.Exists(settings.FullPath))
        {
            File.Delete(settings.FullPath);
        }
    }

    public static void CopyFile(string oldFilePath, string newFilePath)
    {
        CopyFile(new ES3Settings(oldFilePath), new ES3Settings(newFilePath));
    }

    public static void CopyFile(ES3Settings oldSettings, ES3Settings newSettings)
    {
        string target = newSettings.FullPath;
        string dir = Path.GetDirectoryName(target);
        if (!string.IsNullOrEmpty(dir))
        {
            System.IO.Directory.CreateDirectory(dir);
        }
        File.Copy(oldSettings.FullPath, target, true);
    }
}

public class ES3File
{
    public ES3Settings settings;

    private Dictionary<string, ES3Store.Entry> m_Cache;

    /// <summary>Opens the file, loading what it holds; throws if it is not a readable store.</summary>
    public ES3File(string filePath) : this(new ES3Settings(filePath), true)
    {
    }

    public ES3File(ES3Settings settings) : this(settings, true)
    {
    }

    public ES3File(ES3Settings settings, bool syncWithFile)
    {
        this.settings = settings ?? new ES3Settings();
        m_Cache = syncWithFile ? ES3Store.Read(this.settings) : new Dictionary<string, ES3Store.Entry>();
    }

    public void Save<T>(string key, T value)
    {
        m_Cache[key] = ES3Store.ToEntry(value);
    }

    public T Load<T>(string key)
    {
        return ES3Store.FromEntry<T>(m_Cache, key, settings);
    }

    public string[] GetKeys()
    {
        return m_Cache.Keys.ToArray();
    }

    /// <summary>Writes the in-memory copy to the file (an empty copy deletes the file).</summary>
    public void Sync()
    {
        if (m_Cache.Count == 0)
        {
            ES3.DeleteFile(settings);
            return;
        }
        ES3Store.Write(settings, m_Cache);
    }

    /// <summary>The store's bytes as they would be written to the file.</summary>
    public byte[] LoadRawBytes()
    {
        return Encoding.UTF8.GetBytes(ES3Store.Serialize(m_Cache));
    }

    /// <summary>Replaces the in-memory copy with the store held in bytes (Sync writes it).</summary>
    public void SaveRaw(byte[] bytes, ES3Settings settings = null)
    {
        m_Cache = ES3Store.Parse(Encoding.UTF8.GetString(bytes), (settings ?? this.settings).path);
    }
}

/// <summary>The file format: a JSON object of key -> { "__type": type name, "value": value }.</summary>
internal static class ES3Store
{
    internal sealed class Entry
    {
        public string Type;
        public JToken Value;
    }

    // Unity types are written as Unity serializes them: public fields, no computed properties.
    private sealed class FieldsForUnityTypes : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            if (objectType.Namespace != null && objectType.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal))
            {
                return objectType.GetFields(BindingFlags.Public | BindingFlags.Instance).Cast<MemberInfo>().ToList();
            }
            return base.GetSerializableMembers(objectType);
        }
    }

    private static readonly JsonSerializer s_Serializer = JsonSerializer.Create(new JsonSerializerSettings
    {
        ContractResolver = new FieldsForUnityTypes(),
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore
    });

    public static Entry ToEntry<T>(T value)
    {
        Entry entry = new Entry();
        entry.Type = typeof(T).FullName;
        entry.Value = value == null ? JValue.CreateNull() : JToken.FromObject(value, s_Serializer);
        return entry;
    }

    public static T FromEntry<T>(Dictionary<string, Entry> data, string key, ES3Settings settings)
    {
        Entry entry;
        if (!data.TryGetValue(key, out entry))
        {
            throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + settings.path + "\".");
        }
        return entry.Value.ToObject<T>(s_Serializer);
    }

    // Each file's entries as last read or written, with the file's time and length then: the
    // game reads its files again and again, and an unchanged file is not read and parsed anew.
    private sealed class Known
    {
        public DateTime Time;
        public long Length;
        public Dictionary<string, Entry> Data;
    }

    private static readonly Dictionary<string, Known> s_Known = new Dictionary<string, Known>();

    /// <summary>A copy of the file's entries (the caller may change it).</summary>
    public static Dictionary<string, Entry> Read(ES3Settings settings)
    {
        FileInfo file = new FileInfo(settings.FullPath);
        if (!file.Exists)
        {
            return new Dictionary<string, Entry>();
        }
        Known known;
        if (!s_Known.TryGetValue(file.FullName, out known) || known.Time != file.LastWriteTimeUtc || known.Length != file.Length)
        {
            known = Remember(file, Parse(File.ReadAllText(file.FullName), settings.path));
        }
        return new Dictionary<string, Entry>(known.Data);
    }

    private static Known Remember(FileInfo file, Dictionary<string, Entry> data)
    {
        Known known = new Known();
        known.Time = file.LastWriteTimeUtc;
        known.Length = file.Length;
        known.Data = data;
        s_Known[file.FullName] = known;
        return known;
    }

    public static Dictionary<string, Entry> Parse(string text, string name)
    {
        Dictionary<string, Entry> data = new Dictionary<string, Entry>();
        if (string.IsNullOrWhiteSpace(text))
        {
            return data;
        }
        JObject root;
        try
        {
            root = JObject.Parse(text);
        }
        catch (JsonException e)
        {
            throw new FormatException("Cannot load from file \"" + name + "\" because the data in the file is corrupt or not a valid save file.", e);
        }
        foreach (JProperty property in root.Properties())
        {
            JObject item = property.Value as JObject;
            if (item == null || item["value"] == null)
            {
                throw new FormatException("Cannot load from file \"" + name + "\": key \"" + property.Name + "\" is not a saved value.");
            }
            Entry entry = new Entry();
            entry.Type = (string)item["__type"];
            entry.Value = item["value"];
            data[property.Name] = entry;
        }
        return data;
    }

    public static string Serialize(Dictionary<string, Entry> data)
    {
        JObject root = new JObject();
        foreach (KeyValuePair<string, Entry> pair in data)
        {
            JObject item = new JObject();
            item["__type"] = pair.Value.Type;
            item["value"] = pair.Value.Value;
            root[pair.Key] = item;
        }
        StringBuilder sb = new StringBuilder();
        using (StringWriter sw = new StringWriter(sb))
        using (JsonTextWriter writer = new JsonTextWriter(sw))
        {
            // ASCII only: the cloud save joins and splits files as ASCII text.
            writer.Formatting = Formatting.Indented;
            writer.StringEscapeHandling = StringEscapeHandling.EscapeNonAscii;
            root.WriteTo(writer);
        }
        return sb.ToString();
    }

    public static void Write(ES3Settings settings, Dictionary<string, Entry> data)
    {
        string path = settings.FullPath;
        string dir = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(dir))
        {
            System.IO.Directory.CreateDirectory(dir);
        }
        File.WriteAllText(path, Serialize(data));
        Remember(new FileInfo(path), new Dictionary<string, Entry>(data));
    }
}
