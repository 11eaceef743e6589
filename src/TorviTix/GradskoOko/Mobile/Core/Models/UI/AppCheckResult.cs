/*
 * Holds whether an app install is needed, false by default, along with a message and a URL.
 */
namespace TorviTix.GradskoOko.Mobile.Core.Models.UI {
    public class AppCheckResult {
        public bool NeedAppInstall {
            get;
            set;
        } = false;
        public string Message {
            get;
            set;
        }
        public string Url {
            get;
            set;
        }
    }
}
