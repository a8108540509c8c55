namespace Briretec.Mos.Stores.Runtime.Influx.Driver.LP
{
	/// <summary>
	///		Provides an interface that allows conversion of runtime data values to the InfluxDB Line Protocol's acceptable types.
	/// </summary>
	public interface IMonInfluxLpValue
	{
		/// <summary>
		///		Attempts to convert the runtime value to a line protocol value.
		/// </summary>
		/// <param name="result">The result string.</param>
		/// <returns>True if the result is valid, otherwise false.</returns>
		bool TryGetLpString(out string result);
	}
}
