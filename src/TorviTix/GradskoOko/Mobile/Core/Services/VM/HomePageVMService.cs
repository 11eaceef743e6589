/*
 * Backs the home page with three actions: checking whether the installed build must be replaced,
 * logging the user out, and opening the configured city link. The version check stores its answer
 * in NeedAppInstall before any prompt, so callers can read it after the await even if the user
 * declines. Logout resets the same configuration fields that LoginPageVMService.Login fills and
 * clears the saved credentials.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TorviTix.GradskoOko.Mobile.Core.Extensions;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorviTix.GradskoOko.Mobile.Core.Services.VM
{
    public class HomePageVMService : IHomePageVMService
    {
        private readonly ISystemCheckerService _systemCheckerService;
        private readonly ICredentialsService _credentialsService;
        private readonly IConfigurationService _configurationService;

        public HomePageVMService(ISystemCheckerService systemCheckerService, ICredentialsService credentialsService, IConfigurationService configurationService)
        {
            _systemCheckerService = systemCheckerService;
            _credentialsService = credentialsService;
            _configurationService = configurationService;
        }

        /// <summary>
        /// Written by CheckSystemVersionAndNotifyAppDownload and false until the first check
        /// completes.
        /// </summary>
        public bool NeedAppInstall { get; private set; }

        /// <summary>
        /// When another build is needed, the server's message is shown and a yes opens the store
        /// address for this platform.
        /// </summary>
        public async Task CheckSystemVersionAndNotifyAppDownload(bool forceCheck, CancellationToken ct)
        {
            var result = await _systemCheckerService.CheckAppInstallNeeded(forceCheck, ct);
            NeedAppInstall = result.NeedAppInstall;
            if (!NeedAppInstall)
            {
                return;
            }

            // The alert is marshalled to the main thread so it can show whichever thread the check
            // resumed on. It has an empty title, and its yes and no texts come from Strings.
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                if (await Application.Current.MainPage.DisplayAlert("", result.Message, Strings.StringDictionary["yes"], Strings.StringDictionary["no"]))
                {
                    await Launcher.OpenAsync(result.Url);
                }
            });
        }

        public void PerformUserLogout()
        {
            _credentialsService.Clear();
            // Resetting the id and all three permits undoes what Login stored, so
            // SubjectPageVMService.CanUpdateCaseStatus turns false after logout.
            _configurationService.UserId = 0;
            _configurationService.HasClassificationPermit = false;
            _configurationService.HasAutoForwardingPermit = false;
            _configurationService.HasCaseStatusPermit = false;
        }

        public async Task TryOpenCityLink()
        {
            // Any failure to open the link is passed to Report and not rethrown, so the caller
            // never sees an exception.
            try
            {
                await Launcher.OpenAsync(_configurationService.Link);
            }
            catch (Exception ex)
            {
                ex.Report(typeof(HomePageVMService), "Opening the city link failed", nameof(TryOpenCityLink));
            }
        }
    }
}
