/*
 * Gives a self-typed class JSON round-tripping through strings, streams and files, using camelCase
 * property names. The file overloads open a FileStream and pass it to the stream overloads, which
 * call ToJSON or FromJSON. Loading by file name records that name on the result, so the
 * parameterless Save can write back to the same file.
 */
using System;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace MiscUtils.Json
{
    /// <summary>
    /// T must be the deriving class itself, as in Foo : JsonAware&lt;Foo&gt;; otherwise the (T)this
    /// cast in ToJSON fails.
    /// </summary>
    public class JsonAware<T> where T : JsonAware<T>
    {
        public string ToJSON()
        {
            return JsonSerializer.Serialize((T)this, new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase });
        }
        public static T FromJSON(string json)
        {
            return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase, ReadCommentHandling = JsonCommentHandling.Skip });
        }
        public void Save(string fileName, Encoding e = default)
        {
            using var f = new FileStream(fileName ?? throw new ArgumentNullException(nameof(fileName)), FileMode.Create, FileAccess.Write, FileShare.None);
            Save(f, e);
        }
        public static T Load(string fileName, Encoding e = default, Func<T> factory = default)
        {
            T val;
            try
            {
                using var f = new FileStream(fileName ?? throw new ArgumentNullException(nameof(fileName)), FileMode.Open, FileAccess.Read, FileShare.Read);
                val = Load(f, e);
            }
            catch (FileNotFoundException)
            {
                // A missing file yields the factory's instance, or null when no factory is given.
                // Other I/O and JSON errors propagate.
                val = factory?.Invoke() ?? default;
            }
            if (val != null)
                val.fileName = fileName;
            return val;
        }
        public void Save(Stream s, Encoding e = default)
        {
            // Locks on the closed generic type, so saves and loads for the same T run one at a
            // time across all instances.
            lock (typeof(JsonAware<T>))
            {
                var buf = (e ?? Encoding.UTF8).GetBytes(ToJSON());
                if (buf != null) Util.Callback(buf, buf => (s ?? throw new ArgumentNullException(nameof(s))).Write(buf, 0, buf.Length));
            }
        }
        public static T Load(Stream s, Encoding e = default)
        {
            lock (typeof(JsonAware<T>))
            {
                using var f = new StreamReader(s ?? throw new ArgumentNullException(nameof(s)), e ?? Encoding.UTF8, true, 1024, true);
                return FromJSON(f.ReadToEnd());
            }
        }
        public void Save(Encoding e = default)
        {
            // Throws unless this instance came from Load by file name, because only that path sets
            // fileName.
            Save(fileName ?? throw new InvalidOperationException(), e);
        }
        string fileName;
    }
}
