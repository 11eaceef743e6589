using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using System;
using System.Collections.Generic;

namespace TorviTix.GradskoOko.Mobile.Core.Services.Common
{
    public class LogService : ILogService
    {
        public void LogDebug(string title, IDictionary<string, string> properties = null)
        {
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
