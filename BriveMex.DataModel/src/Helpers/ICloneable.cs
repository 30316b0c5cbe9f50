/*
 * Generic clone contract returning T, so callers need no cast.
 */
namespace BriveMex.DataModel.Helpers
{
	public interface ICloneable<T>
	{
		T Clone();
	}
}
