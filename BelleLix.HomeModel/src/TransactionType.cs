/*
 * Lists three kinds of change: removal, addition and modification.
 */
using System.Windows.Media.Media3D;

namespace BelleLix.HomeModel
{
    public enum TransactionType
    {
        Remove,
        Add,
        Change
    }
}
