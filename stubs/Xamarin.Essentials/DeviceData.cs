// Stand-in for Xamarin.Essentials: the device's storage and settings behind the stand-in's features.
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The app's data folder: GRADSKOOKO_DATA, else ~/.gradskooko. Read on every use.
    /// </summary>
    internal static class DeviceData
    {
        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("GRADSKOOKO_DATA");
                return string.IsNullOrEmpty(folder)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".gradskooko")
                    : folder;
            }
        }

        public static string PathOf(string fileName) => Path.Combine(Folder, fileName);

        /// <summary>
        /// Runs body and hands back its outcome as a finished task, as the device's async calls do.
        /// </summary>
        public static Task<T> Run<T>(Func<T> body)
        {
            try
            {
                return Task.FromResult(body());
            }
            catch (Exception ex)
            {
                return Task.FromException<T>(ex);
            }
        }
    }

    /// <summary>
    /// A JSON object file in the data folder. Every call reads the file and every change writes it
    /// back, under one lock per file.
    /// </summary>
    internal sealed class JsonFileStore
    {
        private readonly string _fileName;
        private readonly object _lock = new object();

        public JsonFileStore(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>
        /// A missing key, or a stored value that does not convert to T, gives defaultValue.
        /// </summary>
        public T Get<T>(string key, T defaultValue)
        {
            lock (_lock)
            {
                if (!Load().TryGetValue(key, out JToken token) || token.Type == JTokenType.Null)
                {
                    return defaultValue;
                }

                try
                {
                    return token.ToObject<T>();
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is JsonException || ex is OverflowException)
                {
                    return defaultValue;
                }
            }
        }

        /// <summary>
        /// A null value removes the key.
        /// </summary>
        public void Set(string key, object value)
        {
            lock (_lock)
            {
                JObject data = Load();
                if (value == null)
                {
                    data.Remove(key);
                }
                else
                {
                    data[key] = JToken.FromObject(value);
                }

                Save(data);
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                string path = DeviceData.PathOf(_fileName);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        private JObject Load()
        {
            string path = DeviceData.PathOf(_fileName);
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        }

        private void Save(JObject data)
        {
            Directory.CreateDirectory(DeviceData.Folder);
            File.WriteAllText(DeviceData.PathOf(_fileName), data.ToString(Formatting.Indented));
        }
    }
}
