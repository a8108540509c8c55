using System.Linq;
using System.Security.Cryptography;

using Jurassic;
using Jurassic.Library;

using Briretec.Mos.Core.Scripts.Runtime.Jint;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
	/// <summary>
	///		Execution context instance for Javascript' execution context.
	/// </summary>
	public sealed class MonJurassicExecutionContex : ObjectInstance
	{
		/// <summary>
		///		Execution context native object.
		/// </summary>
		private readonly MonJintExecutionContext _executionContext;

		/// <summary>
		///		Initialize new <see cref="MonJurassicExecutionContex"/> class instance.
		/// </summary>
		/// <param name="engine">Running <see cref="ScriptEngine"/> instance.</param>
		/// <param name="executionContext">Execution context that provides variable data from script manager.</param>
		/// <param name="expression">Script execution expression object.</param>
		public MonJurassicExecutionContex(ScriptEngine engine, MonJintExecutionContext executionContext, MonRuntimeExpression expression)
			: base(engine)
		{
			// Initialize.
			this._executionContext = executionContext;
			// The wrappers are created once per context, so scripts see the same expression, data
			// and bundle objects for the whole run.
			this.Expression = new MonJurassicExpression(engine, executionContext, expression);
			this.Data = new MonJurassicDataMap(engine, executionContext);
			// The bundle keeps no context reference because its storage is process-wide rather
			// than per execution.
			this.Bundle = new MonJurassicBundle(this.Engine);

			// Populate methods & fields.
			this.PopulateFunctions();
			// Fields are populated after the properties are assigned so that the exposed values
			// are not null.
			this.PopulateFields();
		}

		/// <summary>
		///		Gets expression object.
		/// </summary>
		[JSProperty(Name = "expression")]
		public MonJurassicExpression Expression { get; private set; }

		/// <summary>
		///		Gets current execution trigger.
		/// </summary>
		[JSProperty(Name = "currentTrigger")]
		public string CurrentTrigger
		{
			// This is read live on each access, so a trigger change during a run is visible to the
			// script.
			get { return this._executionContext.currentTrigger; }
		}

		/// <summary>
		///		Gets data map instance.
		/// </summary>
		[JSProperty(Name = "data")]
		public MonJurassicDataMap Data { get; private set; }

		/// <summary>
		///		Gets bundle instance.
		/// </summary>
		[JSProperty(Name = "bundle")]
		public MonJurassicBundle Bundle { get; private set; }

		/// <summary>
		///     Security token that is expected for read operation from the script.
		/// </summary>
		[JSProperty(Name = "token")]
		public object Token { get; set; }
	}
}
