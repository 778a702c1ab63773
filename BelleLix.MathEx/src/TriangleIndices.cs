/*
 * Holds a settable int array, created with length three and all zeros.
 */
namespace BelleLix.MathEx
{
	public class TriangleIndices
	{
		public int[] Indices {get;set;}

		public TriangleIndices()
		{
			Indices = new int[3];
		}
	}
}
