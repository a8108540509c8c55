/*
 * Reads branding once from a JSON string stored in this assembly's metadata under the brand key,
 * and exposes the result as the shared Current instance.
 */
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Briretec.Common.Infrastructure.Errors;

namespace Briretec.Common.Utils
{
	public class MonBranding
	{
		public static readonly MonBranding Current;

		/// <summary>
		/// Throwing here leaves the type uninitialized, so every later access to MonBranding fails
		/// with TypeInitializationException.
		/// </summary>
		static MonBranding()
		{
			var data = typeof(MonBranding).Assembly
				.GetCustomAttributes<AssemblyMetadataAttribute>()
				.FirstOrDefault(a => a.Key == BriretecUtils.AssemblyBrandKey);

			if (data == null)
			{
				throw new SomethingWentWrongException("Can't detect brand attribute");
			}

			// Properties missing from the JSON keep their initializer defaults, because the
			// serializer sets only the properties it finds.
			Current = JsonSerializer.Deserialize<MonBranding>(data.Value);
		}

		public bool IsOwner => Company == BriretecUtils.COMPANY_NAME2;

		public string Company { get; set; } = BriretecUtils.COMPANY_NAME2;
		public string ShortProductName { get; set; } = "Mos";
		public string ProductName { get; set; } = "Briretec Server";
		public string OpcUaEndpointPostfix { get; set; } = "BriretecOPC";
		public string ProductUri { get; set; } = "http://www.briretec.example";
		public string DocsSiteUrl { get; set; } = "https://docs.briretec.example";
		public string HttpUserAgent { get; set; } = "Briretec";
		public string SslFileName { get; set; } = "briretecserver";
		public string GuiAppName { get; set; } = "Briretec Server Administrator";
		public string WebSiteUrl { get; set; } = "https://briretec.example";
	}
}
