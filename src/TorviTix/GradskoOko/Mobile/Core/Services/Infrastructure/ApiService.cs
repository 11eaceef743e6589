/*
 * Sends every API request as a POST with a JSON body, optionally reporting upload progress. Post
 * serializes the input into string content, and PostWithProgress wraps the same UTF-8 bytes in
 * ProgressContent. Both go through Send, which builds the URL, reads the whole answer, and turns
 * failures into an ApiResponse.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Infrastructure;
using TorviTix.GradskoOko.Mobile.Core.Models.Api;

namespace TorviTix.GradskoOko.Mobile.Core.Services.Infrastructure
{
    /// <summary>
    /// Posts JSON to {API address}{serviceName}/{resource}. A 2xx answer is read into Data;
    /// any other answer, or a failure to reach the server, comes back as IsSuccess false with
    /// its message. Only the caller's own cancellation throws.
    /// </summary>
    public class ApiService : IApiService
    {
        /// <summary>
        /// A single static client shared by every ApiService instance and every request.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();
        private readonly IConfigurationService _configurationService;

        public ApiService(IConfigurationService configurationService)
        {
            _configurationService = configurationService;
        }

        public Task<ApiResponse<TOut>> Post<TIn, TOut>(string serviceName, string resource, TIn input, CancellationToken ct = default)
            => Send<TOut>(serviceName, resource, new StringContent(JsonConvert.SerializeObject(input), Encoding.UTF8, "application/json"), ct);

        public Task<ApiResponse<TOut>> PostWithProgress<TIn, TOut>(string serviceName, string resource, TIn input, Action<double> progress, CancellationToken ct = default)
            => Send<TOut>(serviceName, resource, new ProgressContent(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(input)), progress), ct);

        private async Task<ApiResponse<TOut>> Send<TOut>(string serviceName, string resource, HttpContent content, CancellationToken ct)
        {
            try
            {
                // The address is plain concatenation, so ApiAddress must end with a slash: with an
                // address ending in "api/", serviceName "Case" and resource "Create", the URL ends
                // in "api/Case/Create".
                using var response = await Client.PostAsync($"{_configurationService.ApiAddress}{serviceName}/{resource}", content, ct).ConfigureAwait(false);
                // The body is read whatever the status, because on failure it becomes the
                // ErrorMessage.
                var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                return new ApiResponse<TOut>
                {
                    IsSuccess = response.IsSuccessStatusCode,
                    StatusCode = response.StatusCode,
                    Data = response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<TOut>(body) : default,
                    ErrorMessage = response.IsSuccessStatusCode ? null : body
                };
            }
            catch (Exception ex) when (!ct.IsCancellationRequested)
            {
                return new ApiResponse<TOut>
                {
                    IsSuccess = false,
                    StatusCode = HttpStatusCode.ServiceUnavailable,
                    ErrorMessage = ex.Message
                };
            }
        }

        /// <summary>
        /// Writes the body in chunks and reports the share sent, from 0 to 1.
        /// </summary>
        private class ProgressContent : HttpContent
        {
            /// <summary>
            /// 16 KiB is 16384 bytes per write.
            /// </summary>
            private const int ChunkSize = 16 * 1024;
            private readonly byte[] _body;
            private readonly Action<double> _progress;

            public ProgressContent(byte[] body, Action<double> progress)
            {
                _body = body;
                _progress = progress;
                Headers.ContentType = new MediaTypeHeaderValue("application/json") { CharSet = "utf-8" };
            }

            protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
            {
                // Progress starts at 0. An empty body skips the loop, so 0 is the only value
                // reported.
                _progress?.Invoke(0);
                for (var sent = 0; sent < _body.Length;)
                {
                    var count = Math.Min(ChunkSize, _body.Length - sent);
                    await stream.WriteAsync(_body, sent, count).ConfigureAwait(false);
                    sent += count;
                    // For a 40,000-byte body the writes are 16384, 16384 and 7232 bytes, reported
                    // as 0.4096, 0.8192 and 1.0.
                    _progress?.Invoke((double)sent / _body.Length);
                }
            }

            /// <summary>
            /// The length is known in advance, so the request can carry a Content-Length header.
            /// </summary>
            protected override bool TryComputeLength(out long length)
            {
                length = _body.Length;
                return true;
            }
        }
    }
}
