/*
 * Carries the outcome of an HTTP call: a success flag, status code and error text, plus a typed
 * payload in the generic subclass.
 */
using System.Net;

namespace TorviTix.GradskoOko.Mobile.Core.Models.Api {

    public class ApiResponse<TData> : ApiResponse {
        public TData Data { get; set; }
    }

    public class ApiResponse{
        public bool IsSuccess { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
