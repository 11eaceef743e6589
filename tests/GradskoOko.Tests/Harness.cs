using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using Android.OS;
using GradskoOkoServer;
using Microsoft.Extensions.DependencyInjection;
using Prism;
using Prism.Ioc;
using TorviTix.GradskoOko.Mobile.Droid;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GradskoOko.Tests
{
    /// <summary>
    /// Runs the server stand-in once for the whole run, and starts the app as the Android head
    /// does (MainActivity on the main loop) over a fresh data folder for each test.
    /// </summary>
    public static class Harness
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);
        private static readonly List<string> ToastList = new List<string>();
        private static readonly List<string> AlertList = new List<string>();

        public static Store Server { get; }
        public static MainActivity Activity { get; private set; }
        public static bool AlertAnswer { get; set; }
        public static string DataFolder => Environment.GetEnvironmentVariable("GRADSKOOKO_DATA");

        static Harness()
        {
            var server = ServerApp.Create(new[] { "--urls", ServerApp.DefaultUrl });
            server.StartAsync().GetAwaiter().GetResult();
            Server = server.Services.GetRequiredService<Store>();
            Server.Output = TextWriter.Null;
            ToastHost.ToastShown += message => { lock (ToastList) ToastList.Add(message); };
            FormsAppCompatActivity.AlertHandler = alert =>
            {
                lock (AlertList) AlertList.Add(alert.Message);
                return AlertAnswer;
            };
        }

        /// <summary>
        /// A new data folder (nothing stored, the device's settings back to their defaults), then
        /// the launch of MainActivity; returns once a page shows.
        /// </summary>
        public static void Start(bool keepData = false)
        {
            if (!keepData)
            {
                Environment.SetEnvironmentVariable("GRADSKOOKO_DATA", Path.Combine(Path.GetTempPath(), "gradskooko-tests", Guid.NewGuid().ToString("N")));
                Directory.CreateDirectory(Path.Combine(DataFolder, "gallery"));
                foreach (var setting in new[] { "GRADSKOOKO_GPS", "GRADSKOOKO_DENY", "GRADSKOOKO_OFFLINE", "GRADSKOOKO_GALLERY" })
                {
                    Environment.SetEnvironmentVariable(setting, null);
                }
                Server.SubsystemOverride = null;
            }
            MainLoop.WaitIdle(Timeout);
            lock (ToastList) ToastList.Clear();
            lock (AlertList) AlertList.Clear();
            AlertAnswer = false;
            MainLoop.Invoke(() =>
            {
                Activity = new MainActivity();
                Activity.PerformCreate(new Bundle());
            });
            Assert.True(MainLoop.WaitFor(() => FormsAppCompatActivity.TopPage != null, Timeout), "no page shows");
        }

        public static T Resolve<T>() => PrismApplicationBase.Current.Container.Resolve<T>();

        /// <summary>
        /// Waits for the page on top to be TPage with its view model, and hands back the view model.
        /// </summary>
        public static TViewModel On<TPage, TViewModel>() where TPage : Page
        {
            Assert.True(MainLoop.WaitFor(() => FormsAppCompatActivity.TopPage is TPage { BindingContext: TViewModel }, Timeout),
                $"expected {typeof(TPage).Name}, the page on top is {FormsAppCompatActivity.TopPage?.GetType().Name}");
            MainLoop.WaitIdle(Timeout);
            return (TViewModel)MainLoop.Invoke(() => FormsAppCompatActivity.TopPage.BindingContext);
        }

        public static void Run(Action action) => MainLoop.Invoke(action);

        public static T Get<T>(Func<T> value) => MainLoop.Invoke(value);

        /// <summary>
        /// Executes the command on the main loop, as a tap does, waits for an async command to
        /// finish, and lets the loop settle.
        /// </summary>
        public static void Tap(ICommand command, object parameter = null)
        {
            if (command is IAsyncCommand asyncCommand)
            {
                Assert.True(MainLoop.InvokeAsync(asyncCommand.ExecuteAsync).Wait(Timeout), "the command did not finish");
            }
            else
            {
                MainLoop.Invoke(() => command.Execute(parameter));
            }
            MainLoop.WaitIdle(Timeout);
        }

        public static void Until(Func<bool> condition, string what)
            => Assert.True(MainLoop.WaitFor(condition, Timeout), $"timed out waiting for {what}; toasts: {string.Join(" | ", Toasts)}");

        public static void Toast(string key)
        {
            var text = TorviTix.GradskoOko.Mobile.Core.Strings.StringDictionary.TryGetValue(key, out var value) ? value : key;
            Assert.True(MainLoop.WaitFor(() => { lock (ToastList) return ToastList.Contains(text); }, Timeout),
                $"no toast \"{text}\"; toasts: {string.Join(" | ", Toasts)}");
        }

        public static string[] Toasts
        {
            get { lock (ToastList) return ToastList.ToArray(); }
        }

        public static string[] Alerts
        {
            get { lock (AlertList) return AlertList.ToArray(); }
        }
    }
}
