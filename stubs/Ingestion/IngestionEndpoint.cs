// Stand-in for the Application Insights ingestion service: listens on http://127.0.0.1:PORT/, takes POST to /v2/track
// and hands on each telemetry item received (one JSON object a line); run alone it prints them.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;

namespace FeatureTrack.AI.Ingestion
{
    public class IngestionEndpoint
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Action<string> _received;

        public IngestionEndpoint(int port, Action<string> received)
        {
            _received = received;
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context = _listener.GetContext();
                HttpListenerRequest request = context.Request;
                if (request.HttpMethod != "POST" || request.Url.AbsolutePath != "/v2/track")
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    continue;
                }

                Stream body = request.InputStream;
                if (request.Headers["Content-Encoding"] == "gzip")
                    body = new GZipStream(body, CompressionMode.Decompress);

                string[] items = new StreamReader(body).ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string item in items)
                    _received(item);

                // Every item counts as accepted, with no errors, whatever its content or key,
                // unlike the real ingestion service, which validates items and can reject some.
                byte[] answer = Encoding.UTF8.GetBytes("{\"itemsReceived\":" + items.Length + ",\"itemsAccepted\":" + items.Length + ",\"errors\":[]}");
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }

        public static void Main(string[] args)
        {
            new IngestionEndpoint(int.Parse(args[0]), Console.WriteLine);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
