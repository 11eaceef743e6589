/*
 * Result of a UI-level operation: a success flag fixed at construction, an optional error message,
 * and a cancel flag that only subclasses can set. The constructors are protected, so instances
 * come from the static factories or from subclasses.
 */
namespace TorviTix.GradskoOko.Mobile.Core.Models.UI {
    public class BaseResponse {
        public string ErrorMessage { get; private set; }

        public bool IsSuccess { get; }

        /// <summary>
        /// ServiceResponse.CreateCanceled sets this to true.
        /// </summary>
        public bool IsCanceled { get; protected set; }

        protected BaseResponse(bool isSuccess) {
            this.IsSuccess = isSuccess;
        }

        protected BaseResponse(bool isSuccess, string message)
            : this(isSuccess) {
            this.ErrorMessage = message;
        }

        public static BaseResponse CreateFailed(string message) {
            return new BaseResponse(false, message);
        }

        public static BaseResponse CreateSuccess() {
            return new BaseResponse(true);
        }
    }
}
