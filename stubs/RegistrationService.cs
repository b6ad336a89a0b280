// Small working replacement for the registration web service (a server that can't be had here): an
// HttpListener on 127.0.0.1 at a free port, to which the service's address is forwarded. It keeps
// the registrations by email and answers as the service does.
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Stubs
{
    public static class RegistrationService
    {
        static HttpListener listener;
        static int port;

        /// <summary>What each registration sent, by email.</summary>
        public static readonly ConcurrentDictionary<string, NameValueCollection> Registrations = new ConcurrentDictionary<string, NameValueCollection>();

        public static void Start()
        {
            if (listener != null)
                return;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var current = listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            WebRequest.RegisterPrefix("https://www.registro-libros.example/", new Forward());
            Task.Run(async () => { while (true) Answer(await current.GetContextAsync()); });
        }

        /// <summary>Takes the service down: it is unreachable until the next Start.</summary>
        public static void Stop()
        {
            listener?.Close();
            listener = null;
        }

        static void Answer(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            string missing = new[] { "email", "lopd", "fbid", "app", "pais" }.FirstOrDefault(p => string.IsNullOrEmpty(query[p]));
            object answer;
            if (context.Request.Url.AbsolutePath != "/webservice/ws_registro_multipais.php")
            {
                context.Response.StatusCode = 404;
                answer = new { error = "no existe" };
            }
            else if (missing != null)
                answer = new { error = "falta el parámetro " + missing };
            else
            {
                bool known = Registrations.ContainsKey(query["email"]);
                Registrations[query["email"]] = query;
                answer = new { mensaje_ok = "registro correcto", accion = known ? "modificacion" : "alta" };
            }
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        class Forward : IWebRequestCreate
        {
            public WebRequest Create(Uri uri) => WebRequest.CreateHttp("http://127.0.0.1:" + port + uri.PathAndQuery);
        }
    }
}
