/*
 * Request to write values to paths, where Values[i] is paired with Paths[i].
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;
using System;

namespace Briretec.Mos.Core.Interaction
{
	public sealed class MonWriteValueRequest : MonActionRequest
	{
		/// <summary>
		/// A single write is wrapped into one-element arrays and validated by the main constructor.
		/// </summary>
		public MonWriteValueRequest(MonWeakPath path, object newValue)
			: this(new[] { path }, new[] { newValue }) { }

		[JsonConstructor]
		public MonWriteValueRequest(MonWeakPath[] paths, object[] values)
		{
			if (paths == null)
				throw new ArgumentNullException(nameof(paths));

			if (values == null)
				throw new ArgumentNullException(nameof(values));

			// The lengths must match, so two paths with one value throw ArgumentException.
			if (paths.Length != values.Length)
				throw new ArgumentException(Resources.Error_Common_InvalidArrayLength);

			Paths = paths;
			Values = values;
		}

		public MonWeakPath[] Paths { get; private set; }
		public object[] Values { get; private set; }
	}
}
