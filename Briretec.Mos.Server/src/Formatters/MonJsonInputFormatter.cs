/*
 * Reads JSON request bodies for ASP.NET Core model binding, in UTF-8 or UTF-16. The body is first
 * parsed into a JToken and then converted to the bound model type with one of two Json.NET
 * serializers. Requests whose path contains 'api/updatedata' use a serializer whose contract
 * resolver receives the MonServer from the request services, so tracking objects are attached to
 * it. All other requests use the default serializer.
 */
using Microsoft.AspNetCore.Mvc.Formatters;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Server.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Briretec.Mos.Server.Formatters {
    public class MonJsonInputFormatter : TextInputFormatter {
        public MonJsonInputFormatter()
        {
            this.SupportedEncodings.Add(Encoding.UTF8);
            this.SupportedEncodings.Add(Encoding.Unicode);
            this.SupportedMediaTypes.Add(JSON_MEDIA_TYPE);
            _defaultSerializer = MonJsonUtils.CreateDefaultSerializer();
            _updateSerializer = MonJsonUtils.CreateDefaultSerializer();
            _updateContractResolver = new MonInputFormatterContractResolver();
            _updateSerializer.ContractResolver = _updateContractResolver;
        }
        public override async Task<InputFormatterResult> ReadRequestBodyAsync(InputFormatterContext context, Encoding encoding)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            if (encoding == null)
                throw new ArgumentNullException(nameof(encoding));

            var httpContext = context.HttpContext;
            var request = httpContext.Request;
            JToken jtoken;
            using (var streamReader = new StreamReader(request.Body, encoding))
            using (var jsonReader = new JsonTextReader(streamReader)) {
                // Parsing happens outside the try below, so malformed JSON throws from here
                // instead of producing a failure result. Disposing the reader also disposes the
                // request body stream.
                jtoken = await JToken.ReadFromAsync(jsonReader);
            }
            try
            {
                var pattern = string.Format("{0}/{1}", "api", "updatedata");
                // The test is a case-insensitive substring match anywhere in the path, so
                // '/API/UpdateData/5' also qualifies.
                if (request.Path.Value.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) > -1)
                {
                    var server = (MonServer)context.HttpContext.RequestServices.GetService(typeof(MonServer));
                    // The resolver is one instance whose context is replaced on every such
                    // request. If no MonServer is registered, SpecifyContext throws and the catch
                    // turns that into a failure result.
                    _updateContractResolver.SpecifyContext(server);
                    return await InputFormatterResult.SuccessAsync(jtoken.ToObject(context.ModelType, _updateSerializer));
                }
                return await InputFormatterResult.SuccessAsync(jtoken.ToObject(context.ModelType, _defaultSerializer));
            }
            catch (Exception)
            {
                return await InputFormatterResult.FailureAsync();
            }
        }

        public const string JSON_MEDIA_TYPE = "application/json";

        private readonly JsonSerializer _defaultSerializer;
        private readonly JsonSerializer _updateSerializer;
        private readonly MonInputFormatterContractResolver _updateContractResolver;
    }
}
