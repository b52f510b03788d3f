/*
 * Sends a telephone number to a remote API as an authenticated JSON POST. Add runs
 * saveToDataCenter on a thread-pool task and logs anything it throws. saveToDataCenter reads the
 * token and base address from Cache and skips the request when no token is set. It logs failed
 * responses and exceptions instead of passing them to the caller.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace BelriZo
{
    class TelephoneManager
    {
        public static async Task Add(string telephoneNumber)
        {
            await Task.Run(async () =>
            {
                try
                {
                    await saveToDataCenter(telephoneNumber);
                }
                catch (Exception e)
                {
                    // The error is logged and not rethrown, so awaiting Add does not fail because
                    // of it.
                    AppContext.Log("Error", e.ToString());
                }
            });
        }

        public static async Task saveToDataCenter(string telephoneNumber)
        {
            try
            {
                var token = Cache.GetToken();
                var api = Cache.GetApi();

                // A null or empty token ends the call silently, with nothing sent or logged.
                if (String.IsNullOrEmpty(token))
                {
                    return;
                }

                using var client = new HttpClient();
                // net48 sends HTTP/1.1 by default, so no request version is set.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("User-Agent", "POSClient");

                // The body repeats the bearer token beside the number, serialized as
                // {"token":…,"telephoneNumber":…}.
                var data = new { token, telephoneNumber };

                var jsonString = JsonSerializer.Serialize(data);

                var content = new StringContent(jsonString, Encoding.UTF8, "application/json");

                // The base address is joined by plain concatenation, so it needs a trailing slash
                // for the path to come out right.
                var url = api + "CallData/Data";

                using var response = await client.PostAsync(url, content);
            
                // The body is read before the status check so that it can be logged when the
                // request fails.
                var body = await response.Content.ReadAsStringAsync();

                if (!response.IsSuccessStatusCode)
                {
                    AppContext.Log("Error sending incoming call", response.ReasonPhrase ?? "");
                    AppContext.Log("incoming call error body : ", body);
                    return;
                }
            }
            catch (Exception e)
            {
                AppContext.Log("Telephone Exception", Environment.NewLine + "Telephone syncerror: " + e.ToString());
            }
        }
    }
}
