/*
 * UI group option mapped to and from the API GroupResponse; a GroupModel equals another exactly
 * when their Ids match, and the hash uses the Id as well.
 */
using System;
using TorviTix.GradskoOko.Mobile.Core.Models.Api;

namespace TorviTix.GradskoOko.Mobile.Core.Models.UI {
    public class GroupModel {
        /// <summary>
        /// Placeholder with Id 0 and the localized "choose" label; FilterForm uses it as the
        /// unselected group.
        /// </summary>
        public static GroupModel NoChoiceGroupModel = new GroupModel { Id = 0, Name = Strings.StringDictionary["choose"] };

        public int Id { get; set; }
        public string Name { get; set; }
        public string Remark { get; set; }

        public GroupResponse ToApiModel() {
            return new GroupResponse {
                Id = Id,
                Name = Name,
                Remark = Remark
            };
        }

        public static GroupModel ToUiModel(GroupResponse group) {
            return new GroupModel {
                Id = group.Id,
                Name = group.Name,
                Remark = group.Remark
            };
        }

        public override bool Equals(object obj) {
            return obj is GroupModel groupModel && Id == groupModel.Id;
        }

        public override int GetHashCode() {
            return HashCode.Combine(Id);
        }
    }
}
