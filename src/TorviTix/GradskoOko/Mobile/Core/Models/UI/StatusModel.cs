/*
 * UI status option built from the API Status. Unlike the group and classification models it maps
 * in one direction only, and equality and hashing go by Id.
 */
using System;
using TorviTix.GradskoOko.Mobile.Core.Models.Api;

namespace TorviTix.GradskoOko.Mobile.Core.Models.UI {
    public class StatusModel {
        /// <summary>
        /// Placeholder with Id 0 and the localized "choose" label; by Id equality, any status with
        /// Id 0 equals it.
        /// </summary>
        public static StatusModel NoChoiceStatusModel = new StatusModel { Id = 0, Name = Strings.StringDictionary["choose"] };

        public int Id { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }

        public static StatusModel ToUiModel(Status status) {
            return new StatusModel {
                Id = status.Id,
                Name = status.Name,
                Comment = status.Comment
            };
        }

        public override bool Equals(object obj) {
            return obj is StatusModel statusModel && Id == statusModel.Id;
        }

        public override int GetHashCode() {
            return HashCode.Combine(Id);
        }
    }
}
