/*
 * Rewrites an OPC UA NodeId into a replacement id in namespace index 2, following its prototype's
 * pattern, either by exact ordinal match or by regular expression. Each instance raises the static
 * Regex cache size when constructed and lowers it in DeadCore, so the cache grows with the number
 * of aliases.
 */
using System;
using System.Text.RegularExpressions;

using Opc.Ua;

using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Runtime.OpcUa
{
	public sealed class MonRuntimeOpcUaAlias : MonRuntimeObject<MonOpcUaAlias, MonOpcUaAliasPrototype, MonRuntimeInfo>, IMonRuntimeOpcUaAlias
	{
		#region Data Members

		private const int NAMESPACE_INDEX = 2;
		
		#endregion Data Members

		#region Constructor

		public MonRuntimeOpcUaAlias( MonOpcUaAlias creator ) : base( creator )
		{
			Regex.CacheSize++;
		}

		#endregion Constructor

		#region MonRuntimeObjectBase

		protected override void RunCore( bool isStarting )
		{
		}

		protected override void DeadCore( bool isStopping )
		{
			Regex.CacheSize--;
		}

		#endregion MonRuntimeObjectBase

		#region IMonRuntimeAlias

		/// <summary>
		/// Returns false with a null replacement when the namespace filter differs (-1 accepts
		/// any), the pattern or replacement is blank, or nothing matches.
		/// </summary>
		public bool TryAlias( NodeId source, int maxExecutionTime, out NodeId replacement )
		{
			replacement = null;
			
			MonOpcUaAliasPrototype prototype;
			GetKnownState( MonRuntimeStateType.Prototype, out prototype );

			if (prototype.NamespaceIndex != -1 && prototype.NamespaceIndex != source.NamespaceIndex)
				return false;

			if (String.IsNullOrWhiteSpace( prototype.Pattern ) || String.IsNullOrWhiteSpace( prototype.Replacement ))
				return false;

			// The identifier must be a string; a numeric NodeId makes this cast throw
			// InvalidCastException.
			string sourceId = (string) source.Identifier;
			
			if (prototype.Type == MonOpcUaAliasType.Equals)
			{
				if (String.Equals( sourceId, prototype.Pattern, StringComparison.Ordinal ))
				{
					replacement = new NodeId( prototype.Replacement, NAMESPACE_INDEX );
					return true;
				}
			}
			else if (prototype.Type == MonOpcUaAliasType.RegEx)
			{
				// Each of the two regex calls gets the full maxExecutionTime in milliseconds; a
				// call that runs longer throws RegexMatchTimeoutException.
				TimeSpan timeout = TimeSpan.FromMilliseconds( maxExecutionTime );
				if (Regex.IsMatch( sourceId, prototype.Pattern, RegexOptions.Compiled, timeout ))
				{
					// Replace substitutes every match, e.g. pattern "^A(.*)" with replacement
					// "B$1" turns "A12" into "B12".
					string resultId = Regex.Replace( sourceId, prototype.Pattern, prototype.Replacement, RegexOptions.Compiled, timeout );
					replacement = new NodeId( resultId, NAMESPACE_INDEX );
					return true;
				}

				return false;
			}
			else
			{
				throw new ArgumentOutOfRangeException();
			}
			
			// Reached only when an Equals alias does not match.
			return false;
		}
		
		#endregion IMonRuntimeAlias
	}
}
