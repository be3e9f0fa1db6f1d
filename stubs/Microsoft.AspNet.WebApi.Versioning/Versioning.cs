// Stand-in for Microsoft.AspNet.WebApi.Versioning (not served here), with only what 007 uses: the version
// attributes, the options, the "apiVersion" route constraint and AddApiVersioning. A request whose route version
// the matched controller does not declare answers 400; a controller that declares none serves the default (1.0),
// and a version-neutral one serves any. ReportApiVersions adds the api-supported-versions header.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using System.Web.Http.Routing;
using Microsoft.Web.Http.Versioning;

namespace Microsoft.Web.Http
{
    public class ApiVersion : IEquatable<ApiVersion>
    {
        public ApiVersion(int majorVersion, int minorVersion)
        {
            MajorVersion = majorVersion;
            MinorVersion = minorVersion;
        }

        public int MajorVersion { get; }
        public int MinorVersion { get; }

        /// <summary>Accepts "major" or "major.minor", each a number.</summary>
        public static bool TryParse(string text, out ApiVersion version)
        {
            version = null;
            var parts = (text ?? "").Split('.');
            if (parts.Length > 2 || !int.TryParse(parts[0], out var major) || major < 0)
                return false;
            var minor = 0;
            if (parts.Length == 2 && (!int.TryParse(parts[1], out minor) || minor < 0))
                return false;
            version = new ApiVersion(major, minor);
            return true;
        }

        public static ApiVersion Parse(string text) =>
            TryParse(text, out var version) ? version : throw new FormatException($"'{text}' is not an API version.");

        public bool Equals(ApiVersion other) => other != null && other.MajorVersion == MajorVersion && other.MinorVersion == MinorVersion;
        public override bool Equals(object obj) => Equals(obj as ApiVersion);
        public override int GetHashCode() => MajorVersion * 397 ^ MinorVersion;
        public override string ToString() => $"{MajorVersion}.{MinorVersion}";
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
    public class ApiVersionAttribute : Attribute
    {
        public ApiVersionAttribute(string version) { Version = ApiVersion.Parse(version); }
        public ApiVersion Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class ApiVersionNeutralAttribute : Attribute { }
}

namespace Microsoft.Web.Http.Versioning
{
    public class ApiVersioningOptions
    {
        public bool ReportApiVersions { get; set; }
        public ApiVersion DefaultApiVersion { get; } = new ApiVersion(1, 0);
    }

    /// <summary>Checks the route's version against the controller that routing selected.</summary>
    internal class VersionedControllerSelector : IHttpControllerSelector
    {
        internal const string RequestedKey = "MS_ApiVersion", SupportedKey = "MS_ApiSupportedVersions";
        private readonly IHttpControllerSelector _inner;
        private readonly ApiVersioningOptions _options;

        public VersionedControllerSelector(IHttpControllerSelector inner, ApiVersioningOptions options)
        {
            _inner = inner;
            _options = options;
        }

        public IDictionary<string, HttpControllerDescriptor> GetControllerMapping() => _inner.GetControllerMapping();

        public HttpControllerDescriptor SelectController(HttpRequestMessage request)
        {
            var controller = _inner.SelectController(request);
            if (controller == null || !request.Properties.TryGetValue(RequestedKey, out var requested)
                || controller.GetCustomAttributes<ApiVersionNeutralAttribute>().Any())
                return controller;
            var declared = controller.GetCustomAttributes<ApiVersionAttribute>().Select(a => a.Version).ToList();
            if (declared.Count == 0)
                declared.Add(_options.DefaultApiVersion);
            request.Properties[SupportedKey] = declared;
            if (!declared.Contains((ApiVersion)requested))
                throw new HttpResponseException(request.CreateResponse(HttpStatusCode.BadRequest, new
                {
                    Error = new
                    {
                        Code = "UnsupportedApiVersion",
                        Message = $"The HTTP resource that matches the request URI '{request.RequestUri}' does not support the API version '{requested}'."
                    }
                }));
            return controller;
        }
    }

    internal class ReportApiVersionsHandler : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var response = await base.SendAsync(request, cancellationToken);
            if (request.Properties.TryGetValue(VersionedControllerSelector.SupportedKey, out var supported))
                response.Headers.Add("api-supported-versions", string.Join(", ", (IEnumerable<ApiVersion>)supported));
            return response;
        }
    }
}

namespace Microsoft.Web.Http.Routing
{
    /// <summary>Matches a route value that is an API version and keeps it on the request for the controller check.</summary>
    public class ApiVersionRouteConstraint : IHttpRouteConstraint
    {
        public bool Match(HttpRequestMessage request, IHttpRoute route, string parameterName, IDictionary<string, object> values, HttpRouteDirection routeDirection)
        {
            if (!values.TryGetValue(parameterName, out var value) || !ApiVersion.TryParse(value as string, out var version))
                return false;
            if (routeDirection == HttpRouteDirection.UriResolution)
                request.Properties[VersionedControllerSelector.RequestedKey] = version;
            return true;
        }
    }
}

namespace System.Web.Http
{
    public static class ApiVersioningConfigurationExtensions
    {
        public static void AddApiVersioning(this HttpConfiguration configuration, Action<ApiVersioningOptions> setupAction)
        {
            var options = new ApiVersioningOptions();
            setupAction(options);
            configuration.Services.Replace(typeof(IHttpControllerSelector),
                new VersionedControllerSelector(configuration.Services.GetHttpControllerSelector(), options));
            if (options.ReportApiVersions)
                configuration.MessageHandlers.Add(new ReportApiVersionsHandler());
        }
    }
}
