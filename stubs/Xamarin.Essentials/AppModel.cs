// Stand-in for Xamarin.Essentials (Launcher, AppInfo): an opened URL is printed; the version is
// the entry assembly's. Only the members GradskoOko calls.
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        /// <summary>
        /// Prints "OPEN URL: &lt;uri&gt;" to standard output; a string that is not a URI throws.
        /// </summary>
        public static Task OpenAsync(string uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            var parsed = new Uri(uri);
            Console.Out.WriteLine($"OPEN URL: {parsed.OriginalString}");
            return Task.CompletedTask;
        }
    }

    public static class AppInfo
    {
        /// <summary>
        /// Major.Minor.Build of the entry assembly, or "1.0.0" without one.
        /// </summary>
        public static string VersionString => Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? "1.0.0";
    }
}
