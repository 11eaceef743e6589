// Stand-in for Prism (Prism.Forms): navigation parameters and the navigation mode. Only the members GradskoOko calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Prism.Navigation
{
    public enum NavigationMode
    {
        Back,
        New
    }

    /// <summary>Key/value pairs; as in Prism a key may be added more than once, and lookups read the first.</summary>
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);

        bool TryGetValue<T>(string key, out T value);
    }

    public class NavigationParameters : INavigationParameters
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        /// <summary>Set by the navigation service; read through GetNavigationMode.</summary>
        internal NavigationMode? Mode { get; set; }

        public void Add(string key, object value)
        {
            _entries.Add(new KeyValuePair<string, object>(key ?? throw new ArgumentNullException(nameof(key)), value));
        }

        /// <summary>False when the key is missing or its value is not a T; a null value reads as found for reference types.</summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            var index = _entries.FindIndex(e => e.Key == key);
            if (index >= 0)
            {
                var found = _entries[index].Value;
                if (found is T typed)
                {
                    value = typed;
                    return true;
                }

                if (found == null && default(T) == null)
                {
                    value = default;
                    return true;
                }
            }

            value = default;
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class NavigationParametersExtensions
    {
        /// <summary>New going forward, Back on return; set by the navigation service.</summary>
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters)
        {
            return (parameters as NavigationParameters)?.Mode
                ?? throw new InvalidOperationException("These parameters did not come from a navigation.");
        }
    }
}
