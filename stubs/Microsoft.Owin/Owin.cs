// Stand-in for the OWIN/Katana packages (Owin, Microsoft.Owin, Microsoft.Owin.Cors, Microsoft.AspNet.WebApi.Owin),
// which no registry here serves. It holds only what 007's Startup and the stand-in host (stubs/OwinHost) use:
// an app builder chaining middleware over a plain request/response context, CORS and the Web API bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using System.Web.Http.Routing;
using Microsoft.Owin;
using Microsoft.Owin.Cors;
using AppFunc = System.Func<Microsoft.Owin.OwinContext, System.Threading.Tasks.Task>;

namespace Owin
{
    public interface IAppBuilder
    {
        IAppBuilder Use(Func<AppFunc, AppFunc> middleware);
    }

    /// <summary>Chains the middleware in the order they were added; the end of the chain answers 404.</summary>
    public class AppBuilder : IAppBuilder
    {
        private readonly List<Func<AppFunc, AppFunc>> _middleware = new List<Func<AppFunc, AppFunc>>();

        public IAppBuilder Use(Func<AppFunc, AppFunc> middleware)
        {
            _middleware.Add(middleware);
            return this;
        }

        public AppFunc Build()
        {
            AppFunc app = ctx => { ctx.Response.StatusCode = 404; return Task.FromResult(0); };
            for (var i = _middleware.Count - 1; i >= 0; i--)
                app = _middleware[i](app);
            return app;
        }
    }

    public static class CorsExtensions
    {
        /// <summary>Allows every origin, method and header: echoes the origin, allows credentials and answers preflights.</summary>
        public static IAppBuilder UseCors(this IAppBuilder app, CorsOptions options)
        {
            return app.Use(next => ctx =>
            {
                var origin = ctx.Request.Headers.Get("Origin");
                if (origin == null)
                    return next(ctx);
                ctx.Response.Headers.Set("Access-Control-Allow-Origin", origin);
                ctx.Response.Headers.Set("Access-Control-Allow-Credentials", "true");
                var method = ctx.Request.Headers.Get("Access-Control-Request-Method");
                if (ctx.Request.Method != "OPTIONS" || method == null)
                    return next(ctx);
                ctx.Response.Headers.Set("Access-Control-Allow-Methods", method);
                var headers = ctx.Request.Headers.Get("Access-Control-Request-Headers");
                if (headers != null)
                    ctx.Response.Headers.Set("Access-Control-Allow-Headers", headers);
                ctx.Response.StatusCode = 200;
                return Task.FromResult(0);
            });
        }
    }

    public static class WebApiAppBuilderExtensions
    {
        /// <summary>Hands each request to Web API's HttpServer, with the authenticated user as the request's principal.</summary>
        public static IAppBuilder UseWebApi(this IAppBuilder app, HttpConfiguration configuration)
        {
            // Mono lacks some framework assemblies (System.DirectoryServices.AccountManagement): controller discovery
            // passes over the types of loaded assemblies that cannot load instead of failing on them.
            configuration.Services.Replace(typeof(IHttpControllerTypeResolver), new DefaultHttpControllerTypeResolver(IsControllerType));
            var invoker = new HttpMessageInvoker(new HttpServer(configuration));
            return app.Use(next => async ctx =>
            {
                var request = new HttpRequestMessage(new HttpMethod(ctx.Request.Method), ctx.Request.Uri)
                {
                    Content = new StreamContent(ctx.Request.Body ?? Stream.Null)
                };
                foreach (var header in ctx.Request.Headers)
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                request.SetRequestContext(new HttpRequestContext
                {
                    Configuration = configuration,
                    Principal = ctx.Request.User,
                    IsLocal = ctx.Request.RemoteIpAddress == "127.0.0.1" || ctx.Request.RemoteIpAddress == "::1",
                    VirtualPathRoot = "/",
                    Url = new UrlHelper(request)
                });
                Thread.CurrentPrincipal = ctx.Request.User;
                using (var response = await invoker.SendAsync(request, CancellationToken.None))
                {
                    ctx.Response.StatusCode = (int)response.StatusCode;
                    ctx.Response.ReasonPhrase = response.ReasonPhrase;
                    foreach (var header in response.Headers)
                        ctx.Response.Headers[header.Key] = header.Value.ToArray();
                    if (response.Content == null)
                        return;
                    foreach (var header in response.Content.Headers)
                        ctx.Response.Headers[header.Key] = header.Value.ToArray();
                    await response.Content.CopyToAsync(ctx.Response.Body);
                }
            });
        }

        private static bool IsControllerType(Type type)
        {
            try
            {
                return type.IsClass && type.IsVisible && !type.IsAbstract && typeof(IHttpController).IsAssignableFrom(type)
                       && type.Name.EndsWith("Controller", StringComparison.OrdinalIgnoreCase);
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }
    }
}

namespace Microsoft.Owin
{
    public struct PathString : IEquatable<PathString>
    {
        public PathString(string value) { Value = value; }
        public string Value { get; }
        public bool Equals(PathString other) => string.Equals(Value, other.Value, StringComparison.OrdinalIgnoreCase);
        public override bool Equals(object obj) => obj is PathString other && Equals(other);
        public override int GetHashCode() => (Value ?? "").ToUpperInvariant().GetHashCode();
        public static bool operator ==(PathString a, PathString b) => a.Equals(b);
        public static bool operator !=(PathString a, PathString b) => !a.Equals(b);
        public override string ToString() => Value;
    }

    /// <summary>Header names without regard to case, each with its values.</summary>
    public class HeaderDictionary : Dictionary<string, string[]>
    {
        public HeaderDictionary() : base(StringComparer.OrdinalIgnoreCase) { }
        public string Get(string key) => TryGetValue(key, out var values) ? string.Join(",", values) : null;
        public void Set(string key, string value) { this[key] = new[] { value }; }
    }

    public class OwinRequest
    {
        public string Method { get; set; }
        public string Scheme { get; set; }
        public string Host { get; set; }
        public PathString Path { get; set; }
        public string QueryString { get; set; }
        public HeaderDictionary Headers { get; } = new HeaderDictionary();
        public Stream Body { get; set; }
        public string RemoteIpAddress { get; set; }
        public IPrincipal User { get; set; }
        public bool IsSecure => string.Equals(Scheme, "https", StringComparison.OrdinalIgnoreCase);
        public Uri Uri => new Uri(Scheme + "://" + Host + Path.Value + (string.IsNullOrEmpty(QueryString) ? "" : "?" + QueryString));

        /// <summary>Reads an application/x-www-form-urlencoded body.</summary>
        public async Task<IDictionary<string, string>> ReadFormAsync()
        {
            var text = Body == null ? "" : await new StreamReader(Body, Encoding.UTF8).ReadToEndAsync();
            var form = HttpUtility.ParseQueryString(text);
            return form.AllKeys.Where(k => k != null).ToDictionary(k => k, k => form[k]);
        }
    }

    public class OwinResponse
    {
        public int StatusCode { get; set; } = 200;
        public string ReasonPhrase { get; set; }
        public HeaderDictionary Headers { get; } = new HeaderDictionary();
        public Stream Body { get; set; } = new MemoryStream();
    }

    public class OwinContext
    {
        public OwinRequest Request { get; } = new OwinRequest();
        public OwinResponse Response { get; } = new OwinResponse();
    }
}

namespace Microsoft.Owin.Cors
{
    public class CorsOptions
    {
        public static readonly CorsOptions AllowAll = new CorsOptions();
    }
}
