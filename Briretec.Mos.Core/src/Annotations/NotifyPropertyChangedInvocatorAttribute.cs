using System;

namespace Briretec.Mos.Core.Annotations
{
	/// <summary>
	/// Indicates that the method raises <see cref="System.ComponentModel.INotifyPropertyChanged.PropertyChanged"/>
	/// for the property whose name its parameter takes.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
	{
		public NotifyPropertyChangedInvocatorAttribute()
		{
		}

		public NotifyPropertyChangedInvocatorAttribute([NotNull] string parameterName)
		{
			ParameterName = parameterName;
		}

		[CanBeNull] public string ParameterName { get; }
	}
}
