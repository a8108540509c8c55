/*
 * Single-slot container holding a tag's data address under the shared single ID. It forwards the
 * owner, initial value and related property names.
 */
namespace Briretec.Mos.Core.Tags
{
	using Briretec.Mos.Core.DataAddress;
	using Briretec.Mos.Core.ObjectModel;

	public class MonDataAddressContainer : MonFieldContainerCollection<MonSingleId, IMonDataAddressBase, MonTag>
	{
		internal MonDataAddressContainer(MonTag owner, IMonDataAddressBase value, string[] relatedProperties) : 
			base(owner, value, relatedProperties)
		{
		}
	}
}
