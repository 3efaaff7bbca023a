/*
 * Keeps string-keyed values as one JSON object in a file in the app's private files directory.
 * Every call reads and parses the whole file again, and every write rewrites the whole file. One
 * static lock, shared by all instances, keeps each read-modify-write whole within this process. A
 * missing file reads as an empty object.
 */
using System.IO;
using Framework.Services;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Framework.Droid
{
    /// <summary>
    /// 本地键值存储: 应用私有目录 (files) 下的一个 JSON 文件, 卸载前一直保留
    /// </summary>
    public class StorageService : IStorageService
    {
        static readonly object locker = new object();

        string FilePath
        {
            get { return Path.Combine(Forms.Context.FilesDir.AbsolutePath, "storage.json"); }
        }

        JObject Load()
        {
            return File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();
        }

        public T Get<T>(string key)
        {
            lock (locker)
            {
                var token = Load()[key];
                return token == null ? default(T) : token.ToObject<T>();
            }
        }

        public void Save<T>(string key, T value)
        {
            lock (locker)
            {
                var all = Load();
                // A null value is stored as a JSON null, so the key stays present and Contains
                // gives true for it, unlike after Remove.
                all[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                File.WriteAllText(FilePath, all.ToString());
            }
        }

        public bool Contains(string key)
        {
            lock (locker)
                return Load()[key] != null;
        }

        public void Remove(string key)
        {
            lock (locker)
            {
                var all = Load();
                if (all.Remove(key))
                    File.WriteAllText(FilePath, all.ToString());
            }
        }
    }
}
