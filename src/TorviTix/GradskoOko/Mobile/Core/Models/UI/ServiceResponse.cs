/*
 * A BaseResponse that carries a typed payload on success. The factories require non-null data for
 * success and a non-null message for failure. CreateCanceled accepts any message and marks the
 * result as both failed and canceled.
 */
using System;

namespace TorviTix.GradskoOko.Mobile.Core.Models.UI {
    public class ServiceResponse<TData> : BaseResponse {
        public ServiceResponse(bool isSuccess, TData data) : base(isSuccess) {
            this.Data = data;
        }

        public ServiceResponse(bool isSuccess, string message) : base(isSuccess, message) {
        }

        public TData Data { get; private set; }

        public static ServiceResponse<TData> CreateSuccess(TData data) {
            if (null == data) {
                throw new ArgumentNullException(nameof(data));
            }
            return new ServiceResponse<TData>(true, data);
        }

        /// <summary>
        /// The new modifier hides BaseResponse.CreateFailed, so calls through
        /// ServiceResponse&lt;TData&gt; return the typed result.
        /// </summary>
        public new static ServiceResponse<TData> CreateFailed(string message) {
            if (null == message) {
                throw new ArgumentNullException(nameof(message));
            }
            return new ServiceResponse<TData>(false, message);
        }

        public static ServiceResponse<TData> CreateCanceled(string message) {
            return new ServiceResponse<TData>(false, message) { IsCanceled = true };
        }
    }
}
