namespace Briretec.Mos.Core.Annotations {
	/// <summary>
	/// Assertion type: IS_TRUE, IS_FALSE or IS_NULL
	/// </summary>
	public enum AssertionConditionType
	{
		/// <summary>
		/// Indicates that marked parameter should be evaluated to true
		/// </summary>
		IS_TRUE = 0,
		/// <summary>
		/// Indicates that marked parameter should be evaluated to false
		/// </summary>
		IS_FALSE = 1,
		/// <summary>
		/// Indicates that marked parameter should be evaluated to null value
		/// </summary>
		IS_NULL = 2,
		/// <summary>
		/// Indicates that marked parameter should be evaluated to not null value
		/// </summary>
		IS_NOT_NULL = 3
	}
}
