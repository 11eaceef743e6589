/*
 * UI copy of an API GradskoOkoObject, a named point with a description, mapped field by field in
 * both directions.
 */
using TorviTix.GradskoOko.Mobile.Core.Models.Api;

namespace TorviTix.GradskoOko.Mobile.Core.Models.UI {
    public class ObjectModel {
        public int Id { get; set; }
        /// <summary>
        /// Report uses these coordinates, through ReportDetails.SelectedObject, as the case
        /// position when ShouldLocate is false.
        /// </summary>
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public GradskoOkoObject ToApiModel() {
            return new GradskoOkoObject {
                Id = Id,
                Latitude = Latitude,
                Longitude = Longitude,
                Name = Name,
                Description = Description
            };
        }

        public static ObjectModel ToUiModel(GradskoOkoObject gradskoOkoObject) {
            return new ObjectModel {
                Id = gradskoOkoObject.Id,
                Latitude = gradskoOkoObject.Latitude,
                Longitude = gradskoOkoObject.Longitude,
                Name = gradskoOkoObject.Name,
                Description = gradskoOkoObject.Description
            };
        }
    }
}
