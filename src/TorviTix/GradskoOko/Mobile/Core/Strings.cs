using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace TorviTix.GradskoOko.Mobile.Core
{
    /// <summary>
    /// The app's texts by key, read once from the embedded Resources/Strings.json. The indexer
    /// serves XAML bindings such as {Binding Strings[login]}.
    /// </summary>
    public class Strings
    {
        public static readonly IReadOnlyDictionary<string, string> StringDictionary = Load();

        public string this[string key] => StringDictionary[key];

        private static Dictionary<string, string> Load()
        {
            using var stream = typeof(Strings).Assembly.GetManifestResourceStream("TorviTix.GradskoOko.Mobile.Core.Resources.Strings.json");
            using var reader = new StreamReader(stream);
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(reader.ReadToEnd());
        }
    }
}
