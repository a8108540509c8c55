/*
 * Rejects clients whose User-Agent announces a version the MonServer does not support, answering
 * 426 Upgrade Required with the error type and the server assembly version as the body. Every
 * other request continues down the pipeline.
 */
using System;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;

using Briretec.Mos.Core.Errors;

namespace Briretec.Mos.Server.Middlewares
{
    internal class MonUserAgentMiddleware
    {
        private Version _serverVersion;

        private readonly RequestDelegate _next;

        public MonUserAgentMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            // The server version is read from the MonServer assembly on the first request and then
            // cached in the field.
            if (_serverVersion == null)
            {
                _serverVersion = typeof(MonServer).Assembly.GetName().Version;
            }

            var isBadVersionFound = false;

            if (context.Request.Headers.TryGetValue("User-Agent", out StringValues values))
            {
                foreach (var header in values)
                {
                    // Only values that split into exactly two parts are checked, so "Client/1.2.3"
                    // yields version 1.2.3. A value without a slash, or with more segments, is
                    // ignored.
                    var tokens = header.Split
                           ("/", StringSplitOptions.RemoveEmptyEntries);

                    if (tokens.Length == 2 && Version.TryParse(tokens[1], out Version version))
                    {
                        // Each parsable value overwrites the flag, so with several values the last
                        // one decides.
                        isBadVersionFound = !((MonServer) context.RequestServices.GetService(typeof(MonServer)))
                                                .IsSupportedClientVersion(version);
                    }
                }
            }

            if (!isBadVersionFound)
            {
                await _next.Invoke(context);
            }
            else
            {
                context.Response.StatusCode = (int)System.Net.HttpStatusCode.UpgradeRequired;
                var responseString = MonMajorErrorType.NotSupportedClientVersion + ":" + _serverVersion;

                await context.Response.WriteAsync(responseString);
            }
        }
    }
}
