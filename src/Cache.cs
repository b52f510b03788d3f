using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace BelriZo
{
    /// <summary>
    /// What the program keeps in memory: the data-centre API address, the sign-in token and the
    /// organisation logo.
    /// </summary>
    internal static class Cache
    {
        private static readonly HttpClient _client = new HttpClient();
        private static string? _api;
        private static string? _token;
        private static string? _logoUrl;

        public static Image? LogoCached { get; private set; }

        public static void SetApi(string api) => _api = api;

        public static string? GetApi() => _api;

        public static void SetToken(string token) => _token = token;

        public static string? GetToken() => _token;

        /// <summary>
        /// Downloads the logo into LogoCached, unless that url is the one already cached.
        /// </summary>
        public static async Task LogoAsync(string url)
        {
            if (url == _logoUrl && LogoCached != null)
                return;
            byte[] bytes = await _client.GetByteArrayAsync(url);
            // The image reads from its stream for as long as it lives, so the stream stays open.
            LogoCached = Image.FromStream(new MemoryStream(bytes));
            _logoUrl = url;
        }
    }
}
