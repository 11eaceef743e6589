/*
 * Drives HomePage through the running app: each test calls Start for a fresh data folder,
 * activates a city and logs in to reach the home view model, then taps its commands and checks
 * toasts, alerts, the page on top, and what reaches the console or the server's log. Console swaps
 * Console.Out for a StringWriter around an action, so a test can look for lines the app writes,
 * such as the "OPEN URL:" line. Environment settings and Server.SubsystemOverride stay as a test
 * leaves them until the next Start clears them, so a test that flips one mid-way sets it back
 * itself where later steps depend on it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.ViewModels;
using TorviTix.GradskoOko.Mobile.Core.Views;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static GradskoOko.Tests.Harness;
using static GradskoOko.Tests.StartAndAccountTests;

namespace GradskoOko.Tests
{
    /// <summary>
    /// HomePage: the city and its link, the version check, the report rows, and errors sent to
    /// the server.
    /// </summary>
    public class HomeTests
    {
        /// <summary>
        /// What the test's code writes to the console (the device log, the launcher's output).
        /// </summary>
        private static string Console(Action action)
        {
            var output = new StringWriter();
            var console = System.Console.Out;
            System.Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                // Restored in finally, so a failing assertion inside the action does not leave
                // later code writing into this test's writer.
                System.Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void TheCityAndItsLinkShowAndTheLinkOpens()
        {
            Start();
            var home = LogIn(Activate("Zagreb"));
            Assert.Equal("Zagreb", home.TenantName);
            Assert.True(home.IsLinkVisible);
            // Opening the link is seen only through the console line it writes, and it must not
            // raise any alert.
            Assert.Contains("OPEN URL: https://www.zagreb.hr", Console(() => Tap(home.OpenLinkCommand)));
            Assert.Empty(Alerts);

            // A second Start in the same test moves to a fresh data folder, so Split is activated
            // with none of Zagreb's stored state; Split's home hides the link.
            Start();
            Assert.False(LogIn(Activate("Split")).IsLinkVisible);
        }

        [Fact]
        public void AnotherBuildsSubsystemAsksForTheInstallAndHoldsTheRows()
        {
            Start();
            var login = Activate("Zagreb");
            // Set after Activate but before LogIn, so the check made once the home page loads
            // already sees the other subsystem and raises the install prompt.
            Server.SubsystemOverride = 7;
            var home = LogIn(login);
            Until(() => Alerts.Contains(Server.Data.Subsystem.Message), "the install prompt");

            // With AlertAnswer true the alert handler accepts the prompt, which writes the Android
            // install link to the console; the report tap is then held at home and prompts again,
            // giving the second alert.
            AlertAnswer = true;
            var opened = Console(() =>
            {
                Tap(home.ReportCommand);
                Until(() => Alerts.Length >= 2, "the prompt again");
            });
            Assert.Contains($"OPEN URL: {Server.Data.Subsystem.Android.Item1}", opened);
            Assert.IsType<HomePage>(FormsAppCompatActivity.TopPage);
        }

        [Fact]
        public void TheReportRowsNeedTheInternet()
        {
            Start();
            var home = LogIn(Activate("Zagreb"));
            // While offline the report command stops at a no_internet toast and does not navigate.
            Environment.SetEnvironmentVariable("GRADSKOOKO_OFFLINE", "1");
            Tap(home.ReportCommand);
            Toast("no_internet");
            Assert.IsType<HomePage>(FormsAppCompatActivity.TopPage);

            // With the setting cleared both rows navigate; the list page is popped first so the
            // report tap starts from the home page again.
            Environment.SetEnvironmentVariable("GRADSKOOKO_OFFLINE", null);
            Tap(home.ListReportsCommand);
            On<SubjectListPage, SubjectListPageViewModel>();
            Run(() => FormsAppCompatActivity.TopPage.Navigation.PopAsync());
            Tap(home.ReportCommand);
            On<ReportPhotosPage, ReportPhotosPageViewModel>();
        }

        [Fact]
        public void TheVersionCheckIsCachedUntilForced()
        {
            Start();
            // The checker is called directly on the service, so the tenant it needs is set by hand
            // instead of through activation.
            Resolve<IConfigurationService>().TenantId = 1;
            var checker = Resolve<ISystemCheckerService>();
            Assert.False(checker.CheckAppInstallNeeded(false, CancellationToken.None).Result.NeedAppInstall);

            Server.SubsystemOverride = 7;
            // The earlier no-install answer did not stop this non-forced call from reaching the
            // server and seeing the override.
            var needed = checker.CheckAppInstallNeeded(false, CancellationToken.None).Result;
            Assert.True(needed.NeedAppInstall);
            Assert.Equal(Server.Data.Subsystem.Message, needed.Message);

            Server.SubsystemOverride = null;
            // Once the override is cleared, a non-forced call hands back the very same result
            // object, so the server's change is not seen.
            Assert.Same(needed, checker.CheckAppInstallNeeded(false, CancellationToken.None).Result);
            Assert.True(checker.CheckAppInstallNeeded(true, CancellationToken.None).Result.NeedAppInstall);
        }

        [Fact]
        public void AnErrorInAJobReachesTheServersLogAndTheDeviceLog()
        {
            Start();
            var log = new StringWriter();
            // The server's log goes to this writer for this test only; finally puts back
            // TextWriter.Null so later tests do not keep filling it.
            Server.Output = log;
            try
            {
                LogIn(Activate("Zagreb"));
                // A GPS value that does not parse makes GetCurrentLocation fail, and the failure
                // comes back in the result's Exception rather than being thrown by Result.
                Environment.SetEnvironmentVariable("GRADSKOOKO_GPS", "nije-koordinata");
                var device = Console(() =>
                {
                    var location = Resolve<ILocationService>().GetCurrentLocation(CancellationToken.None).Result;
                    Assert.NotNull(location.Exception);
                    // The server's entry may arrive after the call returns, so the log is polled
                    // while Console is still capturing the device's output.
                    Until(() => log.ToString().Contains("ERROR LOG:"), "the server's error log");
                });
                // The server's entry names the failing method and the id of the logged-in user.
                Assert.Contains("method=GetCurrentLocation", log.ToString());
                Assert.Contains("user=1", log.ToString());
                Assert.Contains("[GradskoOko]", device);
            }
            finally
            {
                Server.Output = TextWriter.Null;
            }
        }
    }
}
