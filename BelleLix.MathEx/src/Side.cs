/*
 * Right and Left carry the opposite signs -1 and 1.
 */
namespace BelleLix.MathEx
{
    public enum Side { Right = -1, Left = 1 };
}
