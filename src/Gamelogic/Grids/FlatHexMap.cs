using UnityEngine;
using Gamelogic.Extensions.Internal;

namespace Gamelogic.Grids
{
/**
 * Represents a hexagonal map of points for a flat-top hex grid,
 * converting between grid points and world positions.
 */
[Version(1, 0, 0)]
public class FlatHexMap : AbstractMap<FlatHexPoint>
{
	private readonly float hexWidth;

	#region Constructors
	public FlatHexMap(Vector2 cellDimensions) : base(cellDimensions) 
	{
		// This is the horizontal spacing of columns, three quarters of the cell width; a cell
		// width of 2 gives 1.5.
		hexWidth = (1.5f * cellDimensions.x) / 2;
	}
	#endregion

	#region Conversions
	public override Vector2 GridToWorld(FlatHexPoint point)
	{
		float worldX = point.X * hexWidth;
		// Each column is raised half a cell. With cells of (2, 1), point (2, 0) maps to (3, 1).
		float worldY = (point.X / 2.0f + point.Y) * cellDimensions.y;

		return new Vector2(worldX, worldY);
	}

	public override FlatHexPoint RawWorldToGrid(Vector2 point)
	{
		// This recovers half the cell width.
		float halfWidth = hexWidth/1.5f;

		var normalizedYComponent = point.y/cellDimensions.y;
		var normalizedXComponent = point.x/halfWidth;

		float floorDiagonalID = Mathf.FloorToInt(normalizedXComponent - normalizedYComponent);
		float upDiagonalID = Mathf.FloorToInt(normalizedXComponent + normalizedYComponent);

		float XYCorrection = Mathf.FloorToInt(-2*normalizedYComponent);

		var heightID = Mathf.FloorToInt((floorDiagonalID + XYCorrection + 2)/3);
		var widthID = Mathf.FloorToInt((upDiagonalID - XYCorrection + 1)/3);

		var hX = -heightID - widthID;
		var hY = heightID;
		// heightID counts rows downward, so the result is (heightID + widthID, -heightID).
		return new FlatHexPoint(-hX, -hY);
	}
	#endregion
}
}
