/*
 * Contract for types that can reset themselves to default values through one parameterless method.
 */
namespace Polybrush
{
	public interface z_IHasDefault
	{
		void SetDefaultValues();
	}
}
