// Stand-in for the semantic knowledge-base service, not the service itself: on a POST to /api/umkb/getsemantic
// it answers with the graph named by the query's "graph" (or "key") as it is stored in <folder>/<name>.json;
// an unknown graph or path gets 404. Usage: SemanticService <prefix, e.g. http://127.0.0.1:5080/> <folder>
using System;
using System.IO;
using System.Net;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace SemanticService{
    public static class Program{
        public static void Main(string[] args){
            Start(args[0], args[1]);
            Console.WriteLine("Semantic service stand-in on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(string prefix, string folder){
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(() => {
                while(listener.IsListening){
                    HttpListenerContext context;
                    try{ context = listener.GetContext(); }catch(HttpListenerException){ return; }catch(ObjectDisposedException){ return; }
                    Answer(context, folder);
                }
            });
            return listener;
        }

        private static void Answer(HttpListenerContext context, string folder){
            using var response = context.Response;
            string file = null;
            if(context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == "/api/umkb/getsemantic"){
                using var reader = new StreamReader(context.Request.InputStream);
                var query = JsonDocument.Parse(reader.ReadToEnd()).RootElement;
                if(query.TryGetProperty("graph", out var name) || query.TryGetProperty("key", out name))
                    file = Path.Combine(folder, name.GetString() + ".json");
            }
            if(file == null || !File.Exists(file)){
                response.StatusCode = 404;
                return;
            }
            byte[] body = File.ReadAllBytes(file);
            response.ContentType = "application/json";
            response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
