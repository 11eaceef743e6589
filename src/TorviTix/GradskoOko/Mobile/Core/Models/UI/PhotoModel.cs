/*
 * Result of a photo request: Granted carries the image file path, while Denied and Disabled carry
 * only the permission state.
 */
using TorviTix.GradskoOko.Mobile.Core.Models.Enum;

namespace TorviTix.GradskoOko.Mobile.Core.Models.UI {
    public class PhotoModel {
        public static PhotoModel Granted(string imagePath) {
            return new PhotoModel()
            {
                Permission = Permission.AccessGranted,
                FilePath = imagePath,
            };
        }

        public static PhotoModel Denied() {
            return new PhotoModel()
            {
                Permission = Permission.AccessDenied
            };
        }

        public static PhotoModel Disabled() {
            return new PhotoModel()
            {
                Permission = Permission.AccessDisabled
            };
        }

        /// <summary>
        /// Null unless the model was created through Granted.
        /// </summary>
        public string FilePath { get; set; }
        public Permission Permission { get; set; }
    }
}
