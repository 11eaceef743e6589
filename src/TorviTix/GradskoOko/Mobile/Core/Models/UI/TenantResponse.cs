/*
 * UI tenant settings mapped to and from the API TenantResponse; that type shares this name, so it
 * is written fully qualified. Only the case-creation fields and identity travel, so Email,
 * Processing and Comments are not copied, and ToApiModel leaves them at their defaults.
 */
using TorviTix.GradskoOko.Mobile.Core.Models.Api;

namespace TorviTix.GradskoOko.Mobile.Core.Models.UI {
    public class TenantResponse {
        public int Id { get; set; }

        public string Name { get; set; }

        public string ActivationCode { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }

        public string Link { get; set; }
        public string LinkDescription { get; set; }
        public bool IsLocateRequired { get; set; }

        public double? Latitude { get; set; }
        public double? Longitude { get; set; }

        /// <summary>
        /// IsLocateRequired always goes back as a non-null Locate.
        /// </summary>
        public TorviTix.GradskoOko.Mobile.Core.Models.Api.TenantResponse ToApiModel() {
            return new TorviTix.GradskoOko.Mobile.Core.Models.Api.TenantResponse {
                Id = Id,
                Name = Name,
                ActivationCode = ActivationCode,
                Subject = Subject,
                Description = Description,
                Link = Link,
                LinkDescription = LinkDescription,
                Locate = IsLocateRequired,
                Latitude = Latitude,
                Longitude = Longitude
            };
        }

        /// <summary>
        /// Turns the API's nullable Locate into a plain flag; Latitude and Longitude stay nullable.
        /// </summary>
        public static TenantResponse ToUiModel(TorviTix.GradskoOko.Mobile.Core.Models.Api.TenantResponse tenant) {
            return new TenantResponse {
                Id = tenant.Id,
                Name = tenant.Name,
                ActivationCode = tenant.ActivationCode,
                Subject = tenant.Subject,
                Description = tenant.Description,
                Link = tenant.Link,
                LinkDescription = tenant.LinkDescription,
                IsLocateRequired = tenant?.Locate ?? true,
                Latitude = tenant.Latitude,
                Longitude = tenant.Longitude,
            };
        }
    }
}
