/// <summary>
/// Integer grid position: x and y in grid cells, z the layer. Two positions are equal when their
/// values are.
/// </summary>
public class tIVector3
{
	public int x;
	public int y;
	public int z;

	public tIVector3(int x, int y, int z)
	{
		this.x = x;
		this.y = y;
		this.z = z;
	}

	public tIVector3(tIVector3 other) : this(other.x, other.y, other.z)
	{
	}

	public static bool operator ==(tIVector3 a, tIVector3 b)
	{
		if (ReferenceEquals(a, b))
		{
			return true;
		}
		if ((object)a == null || (object)b == null)
		{
			return false;
		}
		return a.x == b.x && a.y == b.y && a.z == b.z;
	}

	public static bool operator !=(tIVector3 a, tIVector3 b)
	{
		return !(a == b);
	}

	public override bool Equals(object other)
	{
		return this == (other as tIVector3);
	}

	public override int GetHashCode()
	{
		return (x * 397 + y) * 397 + z;
	}
}
