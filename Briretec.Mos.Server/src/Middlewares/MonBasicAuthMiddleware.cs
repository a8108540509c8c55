/*
 * Gates requests behind HTTP Basic credentials. Invoke reads the Authorization header through
 * GetCredentials and lets any path ending in api/checktaskresult through unchecked. Any other
 * request goes on only when the MonServer taken from request services accepts the username and
 * password. A rejected request, or one with no credentials, gets status 403 and the rest of the
 * pipeline is not run.
 */
using System;
using System.Text;
using System.Threading.Tasks;

using Briretec.Mos.Core.Security.Runtime;

using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Briretec.Mos.Server.Middlewares
{
    internal class MonBasicAuthMiddleware
    {
        private readonly RequestDelegate _next;

        public MonBasicAuthMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        /// <summary>
        /// Returns null when the header is absent or lacks the case-sensitive "Basic " prefix.
        /// Otherwise it Base64-decodes the token as UTF-8 and splits the result at its first colon.
        /// </summary>
        internal static Tuple<string, string> GetCredentials(HttpRequest request)
        {
            var authHeader = (string) request.Headers["Authorization"];

            if (authHeader == null || !authHeader.StartsWith("Basic ", StringComparison.Ordinal))
            {
                return null;
            }

            const int tokenIndex = 1;
            const int splitCount = 2;

            var encodedUsernamePassword = authHeader
                .Split(' ', splitCount, StringSplitOptions.RemoveEmptyEntries)[tokenIndex]
                ?.Trim();

            var decodedCredentials = Encoding.UTF8.GetString
                (Convert.FromBase64String(encodedUsernamePassword));

            // Split count 2 keeps later colons in the password: "bob:a:b" gives user "bob" and
            // password "a:b".
            var username = decodedCredentials.Split(':', splitCount)[0];
            var password = decodedCredentials.Split(':', splitCount)[1];

            return new Tuple<string, string>(username, password);
        }

        public async Task Invoke(HttpContext context)
        {
            var userCredentials = GetCredentials(context.Request);

            var pathString = context.Request.Path;

            if (pathString.Value?.EndsWith("api/checktaskresult") ?? false)
            {
                // нет необходимости проверять авторизацию в запросе ожидания завершения задачи
                await _next.Invoke(context);

                return;
            }

            if (userCredentials != null && context.RequestServices
                .GetService<MonServer>().IsAuthorized(userCredentials.Item1, userCredentials.Item2, out MonRuntimeUser user))
            {
                await _next.Invoke(context);
            }
            else
            {
                context.Response.StatusCode = 403;
            }
        }
    }
}
