/*
 * Lets an object expose a settable memento through one read-write property.
 */
namespace BelleLix.Utilities.Transactions
{
	public interface IMemorizable
	{
		IMemento Memento { get; set; }
	}
}
