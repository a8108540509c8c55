using System.Linq;
using System.Security.Cryptography;

using Jurassic;
using Jurassic.Library;

using Briretec.Mos.Core.Scripts.Runtime.Jint;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
	/// <summary>
	///		Expression instance for Javascript' execution context.
	/// </summary>
	public sealed class MonJurassicExpression : ObjectInstance
	{
		/// <summary>
		///		Execution context native object.
		/// </summary>
		private readonly MonJintExecutionContext _executionContext;

		/// <summary>
		///		Expression CLR object.
		/// </summary>
		private readonly MonRuntimeExpression _expression;

		/// <summary>
		///		Initialize new <see cref="MonJurassicExpression"/> class instance.
		/// </summary>
		/// <param name="engine">Running <see cref="ScriptEngine"/> instance.</param>
		/// <param name="executionContext">Execution context that provides variable data from script manager.</param>
		/// <param name="expression">Script execution expression object.</param>
		public MonJurassicExpression(ScriptEngine engine, MonJintExecutionContext executionContext, MonRuntimeExpression expression)
			: base(engine)
		{
			// Initialize.
			this._expression = expression;
			// Id, uid, path and comment come from the context's expression, while currentState
			// comes from the runtime expression passed in.
			this._executionContext = executionContext;

			// Populate methods & fields.
			this.PopulateFunctions();
			// These must stay last in the constructor so the JS members are registered after the
			// fields are set.
			this.PopulateFields();
		}

		/// <summary>
		///		Gets expression id.
		/// </summary>
		[JSProperty(Name = "id")]
		public string Id
		{
			get { return this._executionContext.expression.id; }
		}

		/// <summary>
		///		Gets expression unique id.
		/// </summary>
		[JSProperty(Name = "uid")]
		public string Uid
		{
			get { return this._executionContext.expression.uid; }
		}

		/// <summary>
		///		Gets expression full path.
		/// </summary>
		[JSProperty(Name = "path")]
		public string Path
		{
			get { return this._executionContext.expression.path; }
		}

		/// <summary>
		///		Gets expression's current state.
		/// </summary>
		[JSProperty(Name = "currentState")]
		public MonJurassicValueStateInstance CurrentState
		{
			// Each read builds a new state object, so two reads compare unequal and writes to it
			// never reach the expression.
			get
			{
				// Try return state.
				MonFinalValueState valueState;
				// The state is fetched fresh on every access rather than cached.
				this._expression.GetValueState(out valueState);

				// Return Mon<XX>StateInstance instead.
				MonJintValueStateInfo state = new MonJintValueStateInfo
				{
					status = (int)valueState.Status,
					time = valueState.UtcTime,
					value = valueState.ActualValue
				};

				// Status is exposed as the enum's integer value.
				return new MonJurassicValueStateInstance(this.Engine, state);
			}
		}

		/// <summary>
		///		Gets expression comment.
		/// </summary>
		[JSProperty(Name = "comment")]
		public string Comment
		{
			get { return this._executionContext.expression.comment; }
		}
	}
}
