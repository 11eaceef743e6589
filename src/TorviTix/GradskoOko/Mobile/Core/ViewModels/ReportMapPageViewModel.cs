/*
 * Lets the user pick a report location by tapping a map. The page takes the Report, draws the
 * tenant's border as a polygon, and moves its single pin to each tapped point. Select checks that
 * the pin has moved and looks up an address for its coordinates. On success it writes the result
 * into the Report and goes back. OnNavigatedFrom returns the Report to the previous page. The map
 * and its one pin are built in the constructor, and the tap handler is removed when the page is
 * left.
 */
using TorviTix.GradskoOko.Mobile.Core.Controls;
using TorviTix.GradskoOko.Mobile.Core.Factories;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using TorviTix.GradskoOko.Mobile.Core.Models.Enum;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;
using Prism.Navigation;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;
using Strings = TorviTix.GradskoOko.Mobile.Core.Strings;

namespace TorviTix.GradskoOko.Mobile.Core.ViewModels
{
    public class ReportMapPageViewModel : ViewModelBase
    {
        private readonly IReportMapPageVMService _vmService;
        private readonly IReportLocationPageVMService _locationVmService;
        private readonly IConfigurationService _configService;
        /// <summary>
        /// Stays null when the border request fails, and then no polygon is drawn.
        /// </summary>
        private IList<Position> _borders; //group of positions that make border
        /// <summary>
        /// Passed to the border and location requests; it is created once and nothing in this class
        /// cancels it.
        /// </summary>
        private CancellationTokenSource _ct;
        private Map _map;
        private Pin _pin;
        private ICommand _selectCommand;
        private ICommand _cancelCommand;
        private Report _report;

        public IList<Position> Borders
        {
            get => _borders;
            set => SetProperty(ref _borders, value);
        }

        public Map Map
        {
            get => _map;
            set => SetProperty(ref _map, value);
        }

        public Pin Pin
        {
            get => _pin;
            set => SetProperty(ref _pin, value);
        }

        /// <summary>
        /// Both bar heights are overridden to zero on this page.
        /// </summary>
        public override float ActionBarHeight => 0;

        public override float StatusBarHeight => 0;

        public ICommand SelectCommand 
        {
            get => _selectCommand;
            set => SetProperty(ref _selectCommand, value);
        }
        
        public ICommand CancelCommand 
        {
            get => _cancelCommand;
            set => SetProperty(ref _cancelCommand, value);
        }

        public ReportMapPageViewModel(INavigationService navigationService, IDeviceSizesService deviceSizeService, IReportMapPageVMService vmService, IReportLocationPageVMService locationVmService, IConfigurationService configurationService) : base(navigationService, deviceSizeService, configurationService)
        {
            _vmService = vmService;
            _locationVmService = locationVmService;
            _configService = configurationService;
            _ct = new CancellationTokenSource();

            // The pin starts at the default Position (0,0), which OnSelect treats as "no location
            // chosen".
            Pin = new Pin
            {
                Position = new Position(),
                // This is a subtitle on the map
                Label = "",
            };

            Map = new CustomMap
            {
                HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                MapType = MapType.Street,
            };
            // Each tap moves this one pin, and the pin is the Map.Pins[0] that OnSelect reads.
            Map.MapClicked += OnPositionSelected;
            Map.Pins.Add(Pin);

            SelectCommand = CommandFactory.Create(OnSelect);
            CancelCommand = CommandFactory.Create(OnCancel);
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            await ExecuteIfNotBusy(async () => 
            {
                // When the Report is missing, the toast is shown but setup continues, and _report
                // gets null from TryGetValue.
                if (!parameters.TryGetValue("Report", out Report report))
                {
                    DisplayToastSafe(GenericErrorMessage);
                }

                _report = report;

                // Offline, neither the borders nor the map centre are set.
                if (!IsOnline)
                {
                    DisplayOfflineToastMessage();
                    return;
                }

                //center for map
                Position tenantPosition = new Position(_configService.TenantLat, _configService.TenantLon);
                await SetBorders();
                // Centres a 5 km radius on the configured tenant coordinates once the border
                // polygon is in place.
                Map.MoveToRegion(MapSpan.FromCenterAndRadius(tenantPosition, Distance.FromKilometers(5)));
            }, "OnNavigatedTo");
        }

        private async Task SetBorders()
        {
            Borders = await GetBorders();
            // Null means the request failed and GetBorders has already shown its toast.
            if (Borders == null) return;
            Xamarin.Forms.Application.Current.Resources.TryGetValue("BorderColor", out var borderColor);
            // The "BorderColor" application resource is cast directly to Color for the stroke.
            Xamarin.Forms.Color color = (Xamarin.Forms.Color)borderColor;
            var polygon = new Polygon()
            {
                StrokeWidth = 5,
                StrokeColor = color,
            };

            // Adds each border position in list order, so the polygon follows the order the
            // service returned.
            Borders.ForEach(polygon.Geopath.Add);
            Map.MapElements.Add(polygon);
        }

        private async Task<IList<Position>> GetBorders()
        {
            ServiceResponse<Models.Api.Border[]> response = await _vmService.GetBorders(_ct.Token);
            if (!response.IsSuccess || response.Data == null)
            {
                DisplayToastSafe(Strings.StringDictionary["nije_moguce_dohvatiti_granice"]);
            }
            // Returns null when there is no data; otherwise each Border's latitude and longitude
            // becomes one Position.
            return response.Data?.Select(x => new Position(x.Latitude, x.Longitude)).ToList();
        }

        private void OnPositionSelected(object sender, MapClickedEventArgs args)
        {
            Pin.Position = args.Position;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Removing the handler stops later map taps from reaching this view model.
            Map.MapClicked -= OnPositionSelected;
            // Gives back the Report held here, which a successful select has updated with the new
            // location.
            parameters.Add("Report", _report);
            base.OnNavigatedFrom(parameters);
        }

        private async Task<bool> GetLocationFromPosition()
        {
            // Converts the map pin's Position into the Geolocator Position that the location
            // service takes.
            ServiceResponse<ReportLocation> locationResponse = await _locationVmService.ProvideLocation(LocationOption.Map, _ct.Token, new Plugin.Geolocator.Abstractions.Position(Pin.Position.Latitude, Pin.Position.Longitude)).ConfigureAwait(false);

            if (locationResponse.IsSuccess && locationResponse.Data != null)
            {
                // The location is replaced only when data is present; a success with null data
                // still makes the method return true.
                _report.Location = locationResponse.Data;
            }

            return locationResponse.IsSuccess;
        }

        private async Task OnSelect()
        {
            await ExecuteIfNotBusyAndOnline(async () =>
            {
                // The untouched pin at (0,0) fails this check; a tap passes only if both its
                // latitude and its longitude are non-zero.
                if (Map.Pins[0].Position.Latitude == 0 || Map.Pins[0].Position.Longitude == 0)
                {
                    DisplayToastSafe(Strings.StringDictionary["molimo_odaberite_lokaciju"]);
                    return;
                }

                // A failed lookup shows the localized out-of-borders message and keeps the user on
                // the map.
                if (!await GetLocationFromPosition())
                {
                    DisplayToastSafe(Strings.StringDictionary["odabrana_lokacija_nije_unutar_granica"]);
                    return;
                }

                // The chosen pin Position goes back together with the Report that OnNavigatedFrom
                // adds.
                var parameters = new NavigationParameters()
                {
                    { "Position", Pin.Position }
                };

                await NavigationService.GoBackAsync(parameters);
            }, "OnSelect");
        }

        private async Task OnCancel()
        {
            await NavigationService.GoBackAsync();
        }
    }
}
