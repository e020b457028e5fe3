// Stand-in for UMKBRequests.WebUtils: a plain HTTP POST in the two forms the project calls.
// UMKB_BASE_URL (for example http://127.0.0.1:5080), when set, takes the place of the URL's scheme, host and port.
using System;
using System.Net.Http;
using System.Text;

namespace UMKBRequests{
    public class WebResult{
        public string Answer { get; set; }
    }

    public class WebUtils{
        public WebResult Post(string url, string data, string contentType){
            return Send(url, data, contentType, TimeSpan.FromSeconds(100));
        }

        public static WebResult Post(string url, string data, string contentType, int timeout){
            return Send(url, data, contentType, TimeSpan.FromMilliseconds(timeout));
        }

        private static WebResult Send(string url, string data, string contentType, TimeSpan timeout){
            string baseUrl = Environment.GetEnvironmentVariable("UMKB_BASE_URL");
            if(!string.IsNullOrEmpty(baseUrl)) url = new Uri(new Uri(baseUrl), new Uri(url).PathAndQuery).ToString();
            using var client = new HttpClient{ Timeout = timeout };
            using var content = new StringContent(data, Encoding.UTF8, contentType);
            using var response = client.PostAsync(url, content).GetAwaiter().GetResult();
            response.EnsureSuccessStatusCode();
            return new WebResult{ Answer = response.Content.ReadAsStringAsync().GetAwaiter().GetResult() };
        }
    }
}
