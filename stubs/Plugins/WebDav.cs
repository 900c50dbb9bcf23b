// Stands in for DecaTec.WebDav: upload (HTTP PUT) and rename (WebDAV MOVE) over HttpClient.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace DecaTec.WebDav
{
    public class WebDavSession : IDisposable
    {
        private readonly HttpClient _httpClient;

        public WebDavSession(ICredentials credentials)
        {
            _httpClient = new HttpClient(new HttpClientHandler { Credentials = credentials, PreAuthenticate = credentials != null });
        }

        /// <summary>
        /// True when the server answers the PUT with a 2xx status.
        /// </summary>
        public async Task<bool> UploadFileAsync(string url, Stream stream)
        {
            using (var response = await _httpClient.PutAsync(url, new StreamContent(stream)).ConfigureAwait(false))
            {
                return response.IsSuccessStatusCode;
            }
        }

        /// <summary>
        /// True when the server answers the MOVE (RFC 4918: Destination and Overwrite headers) with a 2xx status.
        /// </summary>
        public async Task<bool> MoveAsync(string sourceUrl, string destinationUrl, bool overwrite)
        {
            using (var request = new HttpRequestMessage(new HttpMethod("MOVE"), sourceUrl))
            {
                request.Headers.Add("Destination", new Uri(destinationUrl).AbsoluteUri);
                request.Headers.Add("Overwrite", overwrite ? "T" : "F");
                using (var response = await _httpClient.SendAsync(request).ConfigureAwait(false))
                {
                    return response.IsSuccessStatusCode;
                }
            }
        }

        public void Dispose()
        {
            _httpClient.Dispose();
        }
    }
}
