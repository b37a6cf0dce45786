/*
 * A generic grid of flat-top hex cells built on a uniform rectangular store, where hex coordinates
 * map one-to-one onto array coordinates and any shift comes from the point transforms handed to
 * the base constructor. Named shapes are built by starting a FlatHexOp with BeginShape, chaining a
 * shape and calling EndShape; wrapped variants pair such a shape with a wrapper. The grid can also
 * derive a vertex grid of PointyTriPoint and an edge grid of FlatRhombPoint, each sized to the
 * bounding box of all vertices or edges of its cells and keeping only points that touch a
 * contained cell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Extensions.Internal;
using UnityEngine;
using Random = System.Random;

namespace Gamelogic.Grids
{
[Version(1, 0, 0)]
[Serializable]
public class FlatHexGrid<TCell> : 
	AbstractUniformGrid<TCell, FlatHexPoint>,
	IEvenGrid<TCell, FlatHexPoint, FlatHexPoint>,
	ISupportsVertexGrid<PointyTriPoint>,
	ISupportsEdgeGrid<FlatRhombPoint>
{
	#region Unique Static Constructors
	/// <summary>
	/// Keeps exactly the points whose coordinates lie in [0, width) by [0, height) with no offset,
	/// so width 3 and height 2 give the six points (0,0) to (2,1).
	/// </summary>
	public FlatHexGrid(int width, int height) : this(width, height, p => DefaultContains(p, width, height), FlatHexPoint.Zero) {}

	/// <summary>
	/// The offset becomes a pair of transforms: MoveBy turns storage points into grid points and
	/// MoveBackBy undoes it, with the main directions as neighbors.
	/// </summary>
	public FlatHexGrid(int width, int height, Func<FlatHexPoint, bool> isInside, FlatHexPoint offset)
		: this(
			width, height, isInside,
			x => x.MoveBy(offset), x => x.MoveBackBy(offset),
			FlatHexPoint.MainDirections) {}
	
	public FlatHexGrid(int width, int height, Func<FlatHexPoint, bool> isInside, 
						Func<FlatHexPoint, FlatHexPoint> gridPointTransform, 
						Func<FlatHexPoint, FlatHexPoint> inverseGridPointTransform)
		: this(width, height, isInside, gridPointTransform, inverseGridPointTransform, FlatHexPoint.MainDirections) 
	{
	}
	
	public FlatHexGrid(int width, int height, Func<FlatHexPoint, bool> isInside, 
						Func<FlatHexPoint, FlatHexPoint> gridPointTransform, 
						Func<FlatHexPoint, FlatHexPoint> inverseGridPointTransform, 
						IEnumerable<FlatHexPoint> neighborDirections)
		: base(width, height, isInside, gridPointTransform, inverseGridPointTransform, neighborDirections)
	{
	}
	#endregion

	#region Conversion

	protected override FlatHexPoint PointFromArrayPoint(int aX, int aY)
	{
		return GridPointFromArrayPoint(new ArrayPoint(aX, aY));
	}

	protected override ArrayPoint ArrayPointFromPoint(int hX, int hY)
	{
		return ArrayPointFromGridPoint(new FlatHexPoint(hX, hY));
	}

	protected override ArrayPoint ArrayPointFromPoint(FlatHexPoint hexPoint)
	{
		return ArrayPointFromGridPoint(hexPoint);
	}

	/// <summary>
	/// The mapping is the identity in both directions, so (x, y) in the array is (x, y) in hex
	/// coordinates; the protected overrides above all route through this pair.
	/// </summary>
	public static FlatHexPoint GridPointFromArrayPoint(ArrayPoint point)
	{
		return new FlatHexPoint(point.X, point.Y);
	}

	public static ArrayPoint ArrayPointFromGridPoint(FlatHexPoint point)
	{
		return new ArrayPoint(point.X, point.Y);
	}

	#endregion


	#region Uniquely Supported Features
	public IEnumerable<FlatHexPoint> GetPrincipleNeighborDirections()
	{
		return NeighborDirections.TakeHalf();
	}

	[Version(1, 7, 0)]
	public static WrappedGrid<TCell, FlatHexPoint> HorizontallyWrappedRectangle(int width, int height)
	{
		FlatHexGrid<TCell> grid = Rectangle(width, height);
		FlatHexHorizontalWrapper wrapper = new FlatHexHorizontalWrapper(width);

		WrappedGrid<TCell, FlatHexPoint> wrappedGrid = new WrappedGrid<TCell, FlatHexPoint>(grid, wrapper);

		return wrappedGrid;
	}

	protected override FlatHexPoint GridOrigin
	{
		// Where the zero storage point lands after the point transform; with the offset
		// constructor this is Zero moved by that offset.
		get { return PointTransform(FlatHexPoint.Zero); }
	}

	public override IGrid<TNewCellType, FlatHexPoint> CloneStructure<TNewCellType>()
	{
		// Reuses the same containment test, transforms and neighbor directions, so the clone has
		// this grid's shape and storage layout but a new cell type and none of its cell values.
		return new FlatHexGrid<TNewCellType>(width, height, contains, PointTransform, InversePointTransform,
			NeighborDirections);
	}

	#endregion

	#region Unique BeginShape()/EndShape() constructs
	public static FlatHexOp<TCell> BeginShape()
	{
		return new FlatHexOp<TCell>();
	}

	public override string ToString()
	{
		return this.ListToString();
	}

	/// <summary>
	/// Computes the bounding box of the points' base points as an offset corner plus a size. Points
	/// (1,2) and (3,-1) give offset (1,-1) and size (3,4). An empty sequence makes First throw. The
	/// first point is visited twice, which leaves the box unchanged.
	/// </summary>
	public static IntRect CalculateStorage(IEnumerable<FlatHexPoint> points)
	{
		FlatHexPoint point = points.First();
		ArrayPoint arrayPoint = ArrayPointFromGridPoint(point.BasePoint);

		int xMin = arrayPoint.X, xMax = arrayPoint.X;
		int yMin = arrayPoint.Y, yMax = arrayPoint.Y;

		foreach (var hexPoint in points)
		{
			arrayPoint = ArrayPointFromGridPoint(hexPoint.BasePoint);

			xMin = Mathf.Min(xMin, arrayPoint.X);
			xMax = Mathf.Max(xMax, arrayPoint.X);

			yMin = Mathf.Min(yMin, arrayPoint.Y);
			yMax = Mathf.Max(yMax, arrayPoint.Y);
		}
		return new IntRect(new ArrayPoint(xMin, yMin), new ArrayPoint(xMax - xMin + 1, yMax - yMin + 1));
	}

	#endregion

	#region Other methods

	[Experimental]
	[Version(1, 7, 0)]
	public IEnumerable<FlatHexPoint> GetSpiralIterator(int ringCount)
	{
		return GetSpiralIterator(FlatHexPoint.Zero, ringCount);
	}

	[Experimental]
	[Version(1, 10, 0)]
	public IEnumerable<FlatHexPoint> GetSpiralIterator(FlatHexPoint origin, int ringCount)
	{
		FlatHexPoint point = origin;
		// The origin is yielded even when the grid does not contain it; only ring points are
		// filtered.
		yield return point;

		// Ring r holds 6r points before filtering, so ringCount 1, 0 or any negative value yields
		// only the origin.
		for (int ring = 1; ring < ringCount; ring++)
		{
			point = origin;
			// Each ring starts ring steps from the origin along SpiralIteratorDirections[4], then
			// walks six sides of ring steps each in table order.
			point = point + SpiralIteratorDirections[4] * ring;
			for (int direction = 0; direction < 6; direction++)
			{
				for (int step = 0; step < ring; step++)
				{
					// Points outside the grid are skipped, but the walk still advances so later
					// sides stay in line.
					if (Contains(point))
					{
						yield return point;
					}

					point = point + SpiralIteratorDirections[direction];
				}
			}
		}
	}

	/// <summary>
	/// Side order for the ring walk; the starting corner is taken along index 4, so reordering this
	/// table changes where each ring starts and how it is traced.
	/// </summary>
	private static readonly FlatHexPoint[] SpiralIteratorDirections = {
		FlatHexPoint.North, FlatHexPoint.NorthWest, FlatHexPoint.SouthWest,
		FlatHexPoint.South, FlatHexPoint.SouthEast, FlatHexPoint.NorthEast
	};

	[Version(1, 7, 0)]
	public static WrappedGrid<TCell, FlatHexPoint> WrappedHexagon(int side)
	{
		FlatHexGrid<TCell> grid = Hexagon(side);
		FlatHexHexagonWrapper wrapper = new FlatHexHexagonWrapper(side);

		WrappedGrid<TCell, FlatHexPoint> wrappedGrid = new WrappedGrid<TCell, FlatHexPoint>(grid, wrapper);

		return wrappedGrid;
	}

	#endregion

	#region Shape constructors


	/// <summary>
	/// Every shape constructor here forwards to the matching FlatHexOp step and finishes with
	/// EndShape.
	/// </summary>
	public static FlatHexGrid<TCell> Rectangle(int width, int height)
	{
		return BeginShape().Rectangle(width, height).EndShape();
	}


	public static FlatHexGrid<TCell> FatRectangle(int width, int height)
	{
		return BeginShape().FatRectangle(width, height).EndShape();
	}


	public static FlatHexGrid<TCell> ThinRectangle(int width, int height)
	{
		return BeginShape().ThinRectangle(width, height).EndShape();
	}


	public static FlatHexGrid<TCell> Hexagon(int side)
	{
		return BeginShape().Hexagon(side).EndShape();
	}


	public static FlatHexGrid<TCell> Hexagon(FlatHexPoint centre, int side)
	{
		return BeginShape().Hexagon(centre, side).EndShape();
	}


	public static FlatHexGrid<TCell> LeftTriangle(int side)
	{
		return BeginShape().LeftTriangle(side).EndShape();
	}


	public static FlatHexGrid<TCell> RightTriangle(int side)
	{
		return BeginShape().RightTriangle(side).EndShape();
	}


	public static FlatHexGrid<TCell> Parallelogram(int width, int height)
	{
		return BeginShape().Parallelogram(width, height).EndShape();
	}


	public static FlatHexGrid<TCell> Diamond(int side)
	{
		return BeginShape().Diamond(side).EndShape();
	}


	public static FlatHexGrid<TCell> Default(int width, int height)
	{
		return BeginShape().Default(width, height).EndShape();
	}


	public static FlatHexGrid<TCell> Single()
	{
		return BeginShape().Single().EndShape();
	}


	public static bool DefaultContains(FlatHexPoint point, int width, int height)
	{
		ArrayPoint arrayPoint = ArrayPointFromGridPoint(point);
		return arrayPoint.X >= 0 && arrayPoint.X < width && arrayPoint.Y >= 0 && arrayPoint.Y < height;
	}

	public static WrappedGrid<TCell, FlatHexPoint> WrappedParallelogram(int width, int height)
	{
		FlatHexGrid<TCell> grid = Parallelogram(width, height);
		// Wraps in both axes, using width and height as the periods.
		FlatHexParallelogramWrapper wrapper = new FlatHexParallelogramWrapper(width, height);

		WrappedGrid<TCell, FlatHexPoint> wrappedGrid = new WrappedGrid<TCell, FlatHexPoint>(grid, wrapper);

		return wrappedGrid;
	}

	public static WrappedGrid<TCell, FlatHexPoint> HorizontallyWrappedParallelogram(int width, int height)
	{
		FlatHexGrid<TCell> grid = Parallelogram(width, height);
		FlatHexHorizontalWrapper wrapper = new FlatHexHorizontalWrapper(width);

		WrappedGrid<TCell, FlatHexPoint> wrappedGrid = new WrappedGrid<TCell, FlatHexPoint>(grid, wrapper);

		return wrappedGrid;
	}

	public static WrappedGrid<TCell, FlatHexPoint> VerticallyWrappedParallelogram(int width, int height)
	{
		FlatHexGrid<TCell> grid = Parallelogram(width, height);
		// Only the height is passed, so wrapping applies along the vertical axis alone.
		FlatHexVerticalWrapper wrapper = new FlatHexVerticalWrapper(height);

		WrappedGrid<TCell, FlatHexPoint> wrappedGrid = new WrappedGrid<TCell, FlatHexPoint>(grid, wrapper);

		return wrappedGrid;
	}

	#endregion

	#region Vertex grid

	public IGrid<TNewCell, PointyTriPoint> MakeVertexGrid<TNewCell>()
	{
		// Vertices shared by neighboring cells appear more than once, which does not change the
		// bounding box.
		var allVertexPoints = this.SelectMany(x => x.GetVertices());
		var storage = PointyTriGrid<TNewCell>.CalculateStorage(allVertexPoints);

		FlatHexPoint offset = PointyTriGrid<TNewCell>.GridPointFromArrayPoint(storage.offset);

		// The tri grid spans the vertex bounding box, and its containment test shifts each
		// storage-local point by the box corner before asking whether any face of that vertex is a
		// cell of this grid.
		return new PointyTriGrid<TNewCell>(
			storage.dimensions.X,
			storage.dimensions.Y,
			x => IsInsideVertexGrid(x + offset),	 // offset the grid (baseIndex), and the point (contains)
			offset);
	}

	private bool IsInsideVertexGrid(PointyTriPoint vertexPoint)
	{
		// A vertex belongs to the vertex grid when at least one face around it is contained in
		// this hex grid.
		var faces = vertexPoint.GetVertexFaces();

		return faces.Any(Contains);
	}
	#endregion

	#region Edge grid




	/// <summary>
	/// An edge belongs to the edge grid when at least one face beside it is contained in this hex
	/// grid.
	/// </summary>
	private bool IsInsideEdgeGrid(FlatRhombPoint edgePoint)
	{
		var faces = edgePoint.GetEdgeFaces();
		return faces.Any(Contains);
	}



	public IGrid<TNewCell, FlatRhombPoint> MakeEdgeGrid<TNewCell>()
	{
		var allEdgePoints = this.SelectMany(x => x.GetEdges());
		var storage = FlatRhombGrid<TNewCell>.CalculateStorage(allEdgePoints);

		FlatHexPoint offset = FlatRhombGrid<TNewCell>.GridPointFromArrayPoint(storage.offset);

		// FloorMod gives non-negative remainders, so subtracting them rounds the corner down to
		// even coordinates in both axes; for example (-3,5) gives remainders (1,1) and a corner of
		// (-4,4).
		FlatHexPoint newOffset = new FlatHexPoint(offset.X.FloorMod(2), offset.Y.FloorMod(2));

		offset = offset.Subtract(newOffset);
		
		// The corner can move back by up to one in each axis, and the two extra rows and columns
		// keep the original extent covered.
		return new FlatRhombGrid<TNewCell>(
				storage.dimensions.X + 2,
				storage.dimensions.Y + 2, 
				IsInsideEdgeGrid, 
				offset);
	}

	#endregion
}

}
