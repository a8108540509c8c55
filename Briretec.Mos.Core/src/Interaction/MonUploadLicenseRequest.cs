/*
 * Long-action request carrying license XML strings; a null array throws, but the entries are not
 * checked.
 */
using Briretec.Mos.Core.Properties;
using System;

namespace Briretec.Mos.Core.Interaction
{
	public sealed class MonUploadLicenseRequest : MonLongActionRequest
	{
		public MonUploadLicenseRequest([NotNull] string[] xmls)
		{
			Xmls = xmls ?? throw new ArgumentNullException(nameof(xmls));
		}

		public string[] Xmls { get; }
	}
}
