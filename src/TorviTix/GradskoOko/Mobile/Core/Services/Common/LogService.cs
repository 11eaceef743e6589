using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorviTix.GradskoOko.Mobile.Core.Services.Common
{
    public class LogService : ILogService
    {
        /// <summary>
        /// Writes one line to the console (the device log), with the properties that have a value.
        /// </summary>
        public void LogDebug(string title, IDictionary<string, string> properties = null)
        {
            var details = properties?.Where(p => p.Value != null).Select(p => $"{p.Key}={p.Value}") ?? Enumerable.Empty<string>();
            Console.WriteLine(string.Join(" | ", details.Prepend($"[GradskoOko] {title}")));
        }

        /// <summary>
        /// Only the message and properties are passed on; the stack trace is not.
        /// </summary>
        public void Report(Exception ex, IDictionary<string, string> properties)
        {
            LogDebug(ex.Message, properties);
        }
    }
}
