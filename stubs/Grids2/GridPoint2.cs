// Stand-in for Grids 2's GridPoint2: an integer point on a rectangular grid, equal by value so it
// can key a Dictionary.
namespace Gamelogic.Grids2
{
    public struct GridPoint2 : System.IEquatable<GridPoint2>
    {
        public readonly int X;
        public readonly int Y;

        public GridPoint2(int x, int y)
        {
            X = x;
            Y = y;
        }

        public bool Equals(GridPoint2 other)
        {
            return X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            return obj is GridPoint2 other && Equals(other);
        }

        public override int GetHashCode()
        {
            return System.HashCode.Combine(X, Y);
        }
    }
}
