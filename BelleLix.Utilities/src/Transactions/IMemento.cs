namespace BelleLix.Utilities.Transactions
{
    /// <summary>
    /// A saved state of an IMemorizable object, handed back to it to restore that state.
    /// </summary>
    public interface IMemento
    {
    }
}
