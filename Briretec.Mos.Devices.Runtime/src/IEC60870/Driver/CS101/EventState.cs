namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
	/// <summary>
	/// The numbers match DoublePointValue member for member, so a cast between the two keeps OFF as
	/// 1 and ON as 2.
	/// </summary>
	public enum EventState {
		INDETERMINATE_0 = 0, // indeterminate or intermediate state
		OFF = 1,
		ON = 2,
		INDETERMINATE_3 = 3, // indeterminate state 
	}
}
