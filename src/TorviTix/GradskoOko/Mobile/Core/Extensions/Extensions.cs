/*
 * Small shared helpers: running a task without awaiting it while still reporting its failure,
 * logging exceptions to a static log service, converting to UTC, checking an email address and
 * navigating with a reset stack.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Prism.Navigation;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Services.Common;

namespace TorviTix.GradskoOko.Mobile.Core.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Runs the task without awaiting it; a failure goes to the handler instead of being lost.
        /// </summary>
        public static async void FireAndForgetSafeAsync(this Task task, IErrorHandler handler = null)
        {
            try
            {
                // Awaiting here is what observes the task's exception. A failure is reported first
                // and then handed to the optional handler; with no handler it is only reported.
                await task;
            }
            catch (Exception ex)
            {
                ex.Report(typeof(TaskExtensions));
                handler?.HandleError(ex);
            }
        }
    }

    public static class ExceptionExtensions
    {
        /// <summary>
        /// Created directly instead of resolved from the container, so it is a separate instance
        /// from the ILogService singleton registered in App.
        /// </summary>
        private static readonly ILogService LogService = new LogService();

        public static void Report(this Exception ex, Type type, string description = null, string method = null)
        {
            LogService.Report(ex, new Dictionary<string, string>
            {
                { "Type", type?.Name },
                { "Description", description },
                { "Method", method }
            });
        }
    }

    /// <summary>
    /// For example, at UTC+2 a Local or Unspecified 14:00 becomes 12:00 Utc, while a Utc value
    /// comes back unchanged.
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Unspecified counts as local time.
        /// </summary>
        public static DateTime AsUniversalTime(this DateTime dateTime)
            => DateTime.SpecifyKind(dateTime, dateTime.Kind == DateTimeKind.Utc ? DateTimeKind.Utc : DateTimeKind.Local).ToUniversalTime();
    }

    public static class StringExtensions
    {
        private static readonly Regex EmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public static bool IsValidEmail(this string text) => text != null && EmailRegex.IsMatch(text);
    }

    public static class NavigationServiceExtensions
    {
        /// <summary>
        /// Starts a new stack inside NavPage, so Back cannot return to the pages left.
        /// </summary>
        public static async Task NavigateAndResetStack(this INavigationService navigationService, string name, INavigationParameters parameters = null)
        {
            // The leading slash makes Prism navigate absolutely, replacing the whole stack with
            // NavPage and the named page.
            await navigationService.NavigateAsync($"/NavPage/{name}", parameters);
        }
    }
}
