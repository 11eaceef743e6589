/*
 * Bindable aggregate of a new case being reported: photo paths, location and details, each of
 * which starts non-null. ToApiModel builds the NewCaseRequestDTO, taking tenant, user and platform
 * from the configuration service and everything else from Location and Details.
 */
using Prism.Mvvm;
using TorviTix.GradskoOko.Mobile.Core.Models.Api;
using TorviTix.GradskoOko.Mobile.Core.Models.Enum;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using System.Collections.ObjectModel;

namespace TorviTix.GradskoOko.Mobile.Core.Models.UI {
    public class Report : BindableBase {
        public ObservableCollection<string> Photos { get => _photos; set => SetProperty(ref _photos, value); }
        public ReportLocation Location { get => _location; set => SetProperty(ref _location, value); }
        public ReportDetails Details { get => _details; set => SetProperty(ref _details, value); }

        public NewCaseRequestDTO ToApiModel(IConfigurationService configurationService) {
            return new NewCaseRequestDTO {
                TenantId = configurationService.TenantId,
                Date = System.DateTime.Now.ToString("o"),
                UserId = configurationService.UserId,
                SourceId = (int)configurationService.DevicePlatform,
                GroupId = Details.SelectedGroupId,
                ClassificationId = Details.SelectedClassificationId != 0 ? (int?)Details.SelectedClassificationId : null,
                StatusId = (int)CaseStatus.New,
                TypeId = 1,
                ObjectId = Details.SelectedObjectId,
                Description = Details.Description,
                Subject = Details.Subject,
                Latitude = Details.ShouldLocate ? Location.Location?.Latitude : Details.SelectedObject?.Latitude,
                Longitude = Details.ShouldLocate ? Location.Location?.Longitude : Details.SelectedObject?.Longitude,
                Adress = new Address {
                    Street = Location.Street,
                    HousNo = Location.HouseNumber,
                    Localitiy = Location.City,
                    ZipCode = Location.ZipCode
                }
            };
        }

        /// <summary>
        /// Initialized here so that Location and Details can be read before anything assigns them.
        /// </summary>
        ObservableCollection<string> _photos = new ObservableCollection<string>();
        ReportLocation _location = new ReportLocation();
        ReportDetails _details = new ReportDetails();
    }
}
