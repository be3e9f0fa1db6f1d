// Stand-in for the web host (IIS, or Katana's OwinHost), which is not here: it builds the OWIN pipeline with 007's
// real Startup.Configuration and serves it on the framework's HttpListener at the URL in appSettings "hostUrl".
// For HTTPS under Mono the listener takes the certificate that run.sh installs for the port (makecert + httpcfg).
using System;
using System.Configuration;
using System.Net;
using System.Threading.Tasks;
using Intel.Alrovel.Server.API;
using Microsoft.Owin;
using Owin;

namespace OwinHost
{
    public static class Program
    {
        public static void Main()
        {
            var url = ConfigurationManager.AppSettings["hostUrl"];
            var app = new AppBuilder();
            new Startup().Configuration(app);
            var pipeline = app.Build();
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Console.WriteLine("Listening on " + url);
            while (true)
            {
                var context = listener.GetContext();
                Task.Run(() => Serve(context, pipeline));
            }
        }

        private static async Task Serve(HttpListenerContext listenerContext, Func<OwinContext, Task> pipeline)
        {
            var ctx = new OwinContext();
            var request = listenerContext.Request;
            ctx.Request.Method = request.HttpMethod;
            ctx.Request.Scheme = request.Url.Scheme;
            ctx.Request.Host = request.Url.Authority;
            ctx.Request.Path = new PathString(request.Url.AbsolutePath);
            ctx.Request.QueryString = request.Url.Query.TrimStart('?');
            ctx.Request.Body = request.InputStream;
            ctx.Request.RemoteIpAddress = request.RemoteEndPoint?.Address.ToString();
            foreach (string name in request.Headers)
                ctx.Request.Headers[name] = request.Headers.GetValues(name);
            try
            {
                await pipeline(ctx);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                ctx.Response.StatusCode = 500;
            }
            var response = listenerContext.Response;
            try
            {
                response.StatusCode = ctx.Response.StatusCode;
                if (ctx.Response.ReasonPhrase != null)
                    response.StatusDescription = ctx.Response.ReasonPhrase;
                foreach (var header in ctx.Response.Headers)
                {
                    if (header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase) || header.Key.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
                        continue;
                    if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        response.ContentType = string.Join(",", header.Value);
                    else
                        foreach (var value in header.Value)
                            response.Headers.Add(header.Key, value);
                }
                var body = ctx.Response.Body.Length > 0 ? ((System.IO.MemoryStream)ctx.Response.Body).ToArray() : new byte[0];
                response.ContentLength64 = body.Length;
                await response.OutputStream.WriteAsync(body, 0, body.Length);
                response.Close();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                response.Abort();
            }
        }
    }
}
