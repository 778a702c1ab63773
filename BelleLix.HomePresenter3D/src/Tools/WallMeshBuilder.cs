using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using BelleLix.MathEx;

namespace BelleLix.HomePresenter3D.Tools
{
	public static class WallMeshBuilder
	{
		public static MeshGeometry3D BuildMesh(Point3D[][] data)
		{
			Point3DCollection points;
			PointCollection textureCoordinates;
			Int32Collection triangleIndices;

			BuildMeshData(data, out points, out textureCoordinates, out triangleIndices);

			// Frozen collections are read-only and raise no change notifications, so the mesh is
			// handed over complete.
			points.Freeze();
			textureCoordinates.Freeze();
			triangleIndices.Freeze();

			return new MeshGeometry3D
			{
				Positions = points,
				TextureCoordinates = textureCoordinates,
				TriangleIndices = triangleIndices
			};
		}

		//================================================================
		// Private methods
		//================================================================

		/// <summary>
		/// Builds the 3D mesh data to display the part of a wall with a given base.
		/// </summary>
		/// <param name="data">Rows of points that make up the wall part.</param>
		/// <param name="points">Out. Contains the mesh positions.</param>
		/// <param name="textureCoordinates">Out. Contains the texture coordinates.</param>
		/// <param name="triangleIndices">Out. Contains the triangle indices.</param>
		private static void BuildMeshData(Point3D[][] data,
			out Point3DCollection points,
			out PointCollection textureCoordinates,
			out Int32Collection triangleIndices)
		{
			int pointsCount = 0;
			int triangleCount = 0;
			bool isFan = true;
			// The first row never updates this, so the offsets assume that row holds exactly two
			// points.
			int previousPointCount = 2;

			// Count number of points and traingles
			for (int i = 0; i < data.Length; i++)
			{
				int pointCount = data[i].Length;
				pointsCount += pointCount;

				if (i != 0)
				{
					// Row pairs alternate between a fan (rows 0-1) and a strip (rows 1-2), and so
					// on. A fan adds one triangle per point after the first in each row. For
					// example, 2 and 4 points give 4 triangles.
					if (isFan)
					{
						// interior fan
						triangleCount += pointCount + previousPointCount - 2;
					}
					else
					{
						// quad strip
						triangleCount += (pointCount - 2) * 2;
					}

					isFan = !isFan;
					previousPointCount = pointCount;
				}
			}

			points = new Point3DCollection(pointsCount);
			textureCoordinates = new PointCollection(pointsCount);
			triangleIndices = new Int32Collection(3 * triangleCount);

			// Reset to the same start as the counting pass, so each row pair gets the
			// triangulation that was counted.
			isFan = true;
			previousPointCount = 2;
			int previousOffset = 0;
			int offset = 0;

			for (int i = 0; i < data.Length; i++)
			{
				for (int j = 0; j < data[i].Length; j++)
				{
					points.Add(data[i][j]);
					// Texture coordinates come from the position itself, so a tiled brush repeats
					// in wall units.
					textureCoordinates.Add(data[i][j].ToPoint());
				}

				if (i != 0)
				{
					offset += previousPointCount;
					int pointCount = data[i].Length;

					if (isFan)
					{
						int previousPointOffset = 0;
						int pointOffset = 0;
						int previousPointIndex = 1;
						int pointIndex = 1;

						// interior fan
						while (previousPointIndex < previousPointCount
							|| pointIndex < pointCount)
						{
							// Zips the two rows together. Each triangle joins the last used point
							// of each row with the next point of whichever row has the higher Y.
							// Ties go to the previous row.
							triangleIndices.Add(previousOffset + previousPointOffset);

							// Captured before either index advances, so it is the new row's last
							// used point, not the one about to be taken.
							int diagonalPointOffset = offset + pointOffset;

							if (previousPointIndex < previousPointCount)
							{
								if (pointIndex >= pointCount
									|| data[i - 1][previousPointIndex].Y >= data[i][pointIndex].Y)
								{
									// take point from previous line
									triangleIndices.Add(previousOffset + previousPointIndex);
									previousPointOffset = previousPointIndex;
									previousPointIndex++;
								}
								else
								{
									// take point from new line
									triangleIndices.Add(offset + pointIndex);
									pointOffset = pointIndex;
									pointIndex++;
								}
							}
							else
							{
								// take point from new line
								triangleIndices.Add(offset + pointIndex);
								pointOffset = pointIndex;
								pointIndex++;
							}

							triangleIndices.Add(diagonalPointOffset);
						}
					}
					else // quad strip
					{
						// form rectangles of two triangles each in order
						// to have one diagonal shared between all of them
						// (if we just go across, splitting each rectangle in a different way,
						// we will get two diagonals shared between adjacent rectangles at
						// the junction point)
						// because a window or a door is always a rectangle
						// diagonal stuff should always work even for an arch

						if (pointCount > 2)
						{
							// Only points 0-1 and 2-3 are bridged, and the gap between 1 and 2
							// stays empty, which leaves the opening. Points past the fourth get no
							// triangles. The previous row needs at least as many points.
							triangleIndices.Add(previousOffset);
							triangleIndices.Add(previousOffset + 1);
							triangleIndices.Add(offset);

							triangleIndices.Add(previousOffset + 1);
							triangleIndices.Add(offset + 1);
							triangleIndices.Add(offset);

							if (pointCount > 3)
							{
								triangleIndices.Add(previousOffset + 2);
								triangleIndices.Add(previousOffset + 3);
								triangleIndices.Add(offset + 2);

								triangleIndices.Add(previousOffset + 3);
								triangleIndices.Add(offset + 3);
								triangleIndices.Add(offset + 2);
							}
						}
					}

					isFan = !isFan;
					previousPointCount = pointCount;
					previousOffset = offset;
				}
			}
		}
	}
}
