/*
 * Shows a status screen whose title and two messages are taken from navigation parameters. It
 * offers one command that goes back.
 */
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Models.Enum;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace TorviTix.GradskoOko.Mobile.Core.ViewModels
{
    public class StatusPageViewModel : ViewModelBase
    {
        private string _topMessage;
        private string _bottomMessage;

        public string TopMessage
        {
            get => _topMessage;
            set => SetProperty(ref _topMessage, value);
        }
        public string BottomMessage
        {
            get => _bottomMessage;
            set => SetProperty(ref _bottomMessage, value);
        }

        /// <summary>
        /// The constructor title is later used as the suffix of the displayed title.
        /// </summary>
        public StatusPageViewModel(INavigationService navigationService, IDeviceSizesService deviceSizesService, IConfigurationService configurationService) : base(navigationService, deviceSizesService, configurationService)
        {
            Title = "Status page";
            FinishReportCommand = CommandFactory.Create(FinishReport);
        }

        public ICommand FinishReportCommand { get; set; }

        private async Task FinishReport()
        {
            // Finishing only goes back one page; it passes no parameters.
            await NavigationService.GoBackAsync();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // TryGetValue leaves a missing key as null, so each property is null when its
            // parameter is absent.
            parameters.TryGetValue("Title", out string title);
            // Prefixes the passed title to the lowercased current title. For example, "Report"
            // gives "Report status page", and with no parameter the result is " status page".
            Title = $"{title} {Title.ToLower()}";
            parameters.TryGetValue("TopMessage", out string topMessage);
            TopMessage = topMessage;
            parameters.TryGetValue("BottomMessage", out string bottomMessage);
            BottomMessage = bottomMessage;
        }
    }
}
