using System.Collections.Generic;
using Scriban.Runtime;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
	/// <summary>
	///     Provides an intermediary object that manages access to Scriban script objects.
	/// </summary>
	public interface IMonScribanEntryBase<out T> : IScriptObject
		where T : MonScribanContextBase
	{
		/// <summary>
		///     Called before <see cref="ScriptObject" />s are rendered.
		/// </summary>
		void BeforeRender();

		/// <summary>
		///		Sets the stage information to use when rending.
		/// </summary>
		/// <param name="stage">The stage to use when rendering.</param>
		void SetStage(MonStageInfo stage);

		/// <summary>
		///     Gets the template context.
		/// </summary>
		T GetContext();

		/// <summary>
		///     Gets the output parameters.
		/// </summary>
		/// <returns>The parameter enumeration, or an empty enumeration.</returns>
		IEnumerable<IMonTemplateOutputParameter> GetOutputParameters();

		/// <summary>
		///		Gets the current stage.
		/// </summary>
		MonStageInfo GetStage();
	}
}
