/*
 * Posts a text message as JSON, with text, channel and username fields, to the webhook URI given
 * at construction. It reuses one HttpClient per instance and returns the HTTP response without
 * checking its status.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Lorlatro.Common.Helpers
{
    public class SlackClient
    {
        private readonly Uri _webhookUrl;
        private readonly HttpClient _httpClient = new HttpClient();

        public SlackClient(Uri webhookUrl)
        {
            _webhookUrl = webhookUrl;
        }

        public async Task<HttpResponseMessage> SendMessageAsync(string message, string channel = null, string username = null)
        {
            var messageObj = new { text = message, channel, username };
            string jsonString = JsonConvert.SerializeObject(messageObj);
            return await _httpClient.PostAsync(_webhookUrl, new StringContent(jsonString, Encoding.UTF8, "application/json"));
        }
    }
}
