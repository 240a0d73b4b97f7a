/*
 * Contract exposing a read-only flag that reports whether the implementing object is valid.
 */
namespace Polybrush
{
	public interface z_IValid
	{
		bool IsValid
		{
			get;
		}
	}
}
