// Stand-in for Katana's Microsoft.Owin.Security and Microsoft.Owin.Security.OAuth (not served here): the OAuth 2
// password grant at the token endpoint, issuing bearer tokens that are encrypted and signed with a key made per
// process (AES + HMAC-SHA256), and bearer authentication that checks them and sets the request's user.
// Only what 007's Startup and 008's AuthorizationServerProvider use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.OAuth;
using Newtonsoft.Json.Linq;

namespace Microsoft.Owin.Security
{
    public class AuthenticationProperties
    {
        public IDictionary<string, string> Dictionary { get; } = new Dictionary<string, string>();

        public DateTimeOffset? IssuedUtc
        {
            get => Dictionary.TryGetValue(".issued", out var v) ? DateTimeOffset.Parse(v) : (DateTimeOffset?)null;
            set { if (value.HasValue) Dictionary[".issued"] = value.Value.ToString("r"); else Dictionary.Remove(".issued"); }
        }

        public DateTimeOffset? ExpiresUtc
        {
            get => Dictionary.TryGetValue(".expires", out var v) ? DateTimeOffset.Parse(v) : (DateTimeOffset?)null;
            set { if (value.HasValue) Dictionary[".expires"] = value.Value.ToString("r"); else Dictionary.Remove(".expires"); }
        }
    }

    public class AuthenticationTicket
    {
        public AuthenticationTicket(ClaimsIdentity identity, AuthenticationProperties properties)
        {
            Identity = identity;
            Properties = properties ?? new AuthenticationProperties();
        }

        public ClaimsIdentity Identity { get; }
        public AuthenticationProperties Properties { get; }
    }

    /// <summary>Serializes a ticket, encrypts it with AES and signs it with HMAC-SHA256; Unprotect gives null for any altered text.</summary>
    public class TicketDataFormat
    {
        /// <summary>The format both middleware use: one key per process.</summary>
        public static readonly TicketDataFormat Default = new TicketDataFormat();

        private readonly byte[] _encryptionKey = new byte[32];
        private readonly byte[] _signingKey = new byte[32];

        public TicketDataFormat()
        {
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(_encryptionKey);
                rng.GetBytes(_signingKey);
            }
        }

        public string Protect(AuthenticationTicket ticket)
        {
            var stream = new MemoryStream();
            using (var w = new BinaryWriter(stream))
            {
                w.Write(ticket.Identity.AuthenticationType ?? "");
                w.Write(ticket.Identity.Claims.Count());
                foreach (var claim in ticket.Identity.Claims)
                {
                    w.Write(claim.Type);
                    w.Write(claim.Value);
                }
                w.Write(ticket.Properties.Dictionary.Count);
                foreach (var pair in ticket.Properties.Dictionary)
                {
                    w.Write(pair.Key);
                    w.Write(pair.Value ?? "");
                }
            }
            using (var aes = Aes.Create())
            using (var hmac = new HMACSHA256(_signingKey))
            {
                aes.Key = _encryptionKey;
                aes.GenerateIV();
                var plain = stream.ToArray();
                var body = aes.IV.Concat(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length)).ToArray();
                return ToBase64Url(body.Concat(hmac.ComputeHash(body)).ToArray());
            }
        }

        public AuthenticationTicket Unprotect(string protectedText)
        {
            try
            {
                var data = FromBase64Url(protectedText);
                var body = data.Take(data.Length - 32).ToArray();
                using (var hmac = new HMACSHA256(_signingKey))
                {
                    var mac = hmac.ComputeHash(body);
                    var diff = 0;
                    for (var i = 0; i < 32; i++)
                        diff |= mac[i] ^ data[body.Length + i];
                    if (diff != 0 || body.Length < 32)
                        return null;
                }
                byte[] plain;
                using (var aes = Aes.Create())
                {
                    aes.Key = _encryptionKey;
                    aes.IV = body.Take(16).ToArray();
                    plain = aes.CreateDecryptor().TransformFinalBlock(body, 16, body.Length - 16);
                }
                using (var r = new BinaryReader(new MemoryStream(plain)))
                {
                    var identity = new ClaimsIdentity(r.ReadString());
                    for (var n = r.ReadInt32(); n > 0; n--)
                        identity.AddClaim(new Claim(r.ReadString(), r.ReadString()));
                    var properties = new AuthenticationProperties();
                    for (var n = r.ReadInt32(); n > 0; n--)
                        properties.Dictionary[r.ReadString()] = r.ReadString();
                    return new AuthenticationTicket(identity, properties);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string ToBase64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        private static byte[] FromBase64Url(string text)
        {
            text = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(text + new string('=', (4 - text.Length % 4) % 4));
        }
    }
}

namespace Microsoft.Owin.Security.OAuth
{
    public class OAuthAuthorizationServerOptions
    {
        public bool AllowInsecureHttp { get; set; }
        public PathString TokenEndpointPath { get; set; }
        public TimeSpan AccessTokenExpireTimeSpan { get; set; } = TimeSpan.FromMinutes(20);
        public OAuthAuthorizationServerProvider Provider { get; set; } = new OAuthAuthorizationServerProvider();
    }

    public class OAuthBearerAuthenticationOptions
    {
    }

    /// <summary>Validates nothing by itself: a derived provider decides the client and the user.</summary>
    public class OAuthAuthorizationServerProvider
    {
        public virtual Task ValidateClientAuthentication(OAuthValidateClientAuthenticationContext context) => Task.FromResult(0);
        public virtual Task GrantResourceOwnerCredentials(OAuthGrantResourceOwnerCredentialsContext context) => Task.FromResult(0);
    }

    public abstract class BaseValidatingContext
    {
        protected BaseValidatingContext(IDictionary<string, string> parameters)
        {
            Parameters = parameters;
        }

        /// <summary>The form fields of the token request.</summary>
        public IDictionary<string, string> Parameters { get; }
        public bool IsValidated { get; protected set; }
        public string Error { get; private set; }
        public string ErrorDescription { get; private set; }

        public virtual bool Validated() { IsValidated = true; Error = null; return true; }
        public void Rejected() { IsValidated = false; }
        public void SetError(string error, string errorDescription)
        {
            Error = error;
            ErrorDescription = errorDescription;
            Rejected();
        }

        protected string Field(string name) => Parameters.TryGetValue(name, out var value) ? value : null;
    }

    public class OAuthValidateClientAuthenticationContext : BaseValidatingContext
    {
        public OAuthValidateClientAuthenticationContext(IDictionary<string, string> parameters) : base(parameters) { }
    }

    public class OAuthGrantResourceOwnerCredentialsContext : BaseValidatingContext
    {
        public OAuthGrantResourceOwnerCredentialsContext(IDictionary<string, string> parameters) : base(parameters) { }

        public string UserName => Field("username");
        public string Password => Field("password");
        public AuthenticationTicket Ticket { get; private set; }

        public bool Validated(AuthenticationTicket ticket)
        {
            Ticket = ticket;
            return Validated();
        }

        public bool Validated(ClaimsIdentity identity) => Validated(new AuthenticationTicket(identity, new AuthenticationProperties()));
    }
}

namespace Owin
{
    public static class OAuthAuthorizationServerExtensions
    {
        /// <summary>Answers POSTs to the token endpoint (over HTTPS unless AllowInsecureHttp) for the password grant.</summary>
        public static IAppBuilder UseOAuthAuthorizationServer(this IAppBuilder app, OAuthAuthorizationServerOptions options)
        {
            var format = TicketDataFormat.Default;
            return app.Use(next => async ctx =>
            {
                if (ctx.Request.Path != options.TokenEndpointPath || ctx.Request.Method != "POST" || !(options.AllowInsecureHttp || ctx.Request.IsSecure))
                {
                    await next(ctx);
                    return;
                }
                var form = await ctx.Request.ReadFormAsync();
                var client = new OAuthValidateClientAuthenticationContext(form);
                await options.Provider.ValidateClientAuthentication(client);
                if (!client.IsValidated)
                {
                    await WriteJson(ctx, 400, Error(client.Error ?? "invalid_client", client.ErrorDescription));
                    return;
                }
                if (!form.TryGetValue("grant_type", out var grantType) || grantType != "password")
                {
                    await WriteJson(ctx, 400, Error("unsupported_grant_type", null));
                    return;
                }
                var grant = new OAuthGrantResourceOwnerCredentialsContext(form);
                await options.Provider.GrantResourceOwnerCredentials(grant);
                if (!grant.IsValidated || grant.Ticket == null)
                {
                    await WriteJson(ctx, 400, Error(grant.Error ?? "invalid_grant", grant.ErrorDescription));
                    return;
                }
                var issued = DateTimeOffset.UtcNow;
                grant.Ticket.Properties.IssuedUtc = issued;
                grant.Ticket.Properties.ExpiresUtc = issued.Add(options.AccessTokenExpireTimeSpan);
                var body = new JObject
                {
                    ["access_token"] = format.Protect(grant.Ticket),
                    ["token_type"] = "bearer",
                    ["expires_in"] = (long)options.AccessTokenExpireTimeSpan.TotalSeconds
                };
                foreach (var pair in grant.Ticket.Properties.Dictionary)
                    body[pair.Key] = pair.Value;
                await WriteJson(ctx, 200, body);
            });
        }

        private static JObject Error(string error, string description)
        {
            var body = new JObject { ["error"] = error };
            if (description != null)
                body["error_description"] = description;
            return body;
        }

        private static async Task WriteJson(OwinContext ctx, int status, JObject body)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.Headers.Set("Content-Type", "application/json;charset=UTF-8");
            ctx.Response.Headers.Set("Cache-Control", "no-cache");
            ctx.Response.Headers.Set("Pragma", "no-cache");
            ctx.Response.Headers.Set("Expires", "-1");
            var bytes = Encoding.UTF8.GetBytes(body.ToString(Newtonsoft.Json.Formatting.None));
            await ctx.Response.Body.WriteAsync(bytes, 0, bytes.Length);
        }
    }

    public static class OAuthBearerAuthenticationExtensions
    {
        /// <summary>Sets the request's user from a valid, unexpired "Authorization: Bearer" token; other requests pass anonymous.</summary>
        public static IAppBuilder UseOAuthBearerAuthentication(this IAppBuilder app, OAuthBearerAuthenticationOptions options)
        {
            var format = TicketDataFormat.Default;
            return app.Use(next => ctx =>
            {
                var authorization = ctx.Request.Headers.Get("Authorization");
                if (authorization != null && authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                {
                    var ticket = format.Unprotect(authorization.Substring(7).Trim());
                    if (ticket != null && !(ticket.Properties.ExpiresUtc < DateTimeOffset.UtcNow))
                        ctx.Request.User = new ClaimsPrincipal(ticket.Identity);
                }
                return next(ctx);
            });
        }
    }
}
