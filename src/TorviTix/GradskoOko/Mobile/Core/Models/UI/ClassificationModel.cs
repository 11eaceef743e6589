/*
 * UI classification option with mapping in both directions to the API ClassificationResponse.
 * Equality and hashing go by Id alone, so two instances with the same Id match in comparisons and
 * hash collections whatever their names.
 */
using System;
using TorviTix.GradskoOko.Mobile.Core.Models.Api;

namespace TorviTix.GradskoOko.Mobile.Core.Models.UI {
    public class ClassificationModel {
        /// <summary>
        /// Shared placeholder with Id 0 and the localized "choose" label; FilterForm uses it as the
        /// default, and Report sends a classification id of 0 as no classification.
        /// </summary>
        public static ClassificationModel NoChoiceClassificationModel = new ClassificationModel { Id = 0, Name = Strings.StringDictionary["choose"]};

        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Automatic { get; set; } = false;

        public ClassificationResponse ToApiModel() {
            return new ClassificationResponse {
                Id = Id,
                Name = Name,
                Description = Description,
                Automatic = Automatic
            };
        }

        public static ClassificationModel ToUiModel(ClassificationResponse classification) {
            return new ClassificationModel {
                Id = classification.Id,
                Name = classification.Name,
                Description = classification.Description,
                Automatic = classification.Automatic
            };
        }

        public override bool Equals(object obj) {
            return obj is ClassificationModel classificationModel && Id == classificationModel.Id;
        }

        public override int GetHashCode() {
            return HashCode.Combine(Id);
        }
    }
}
