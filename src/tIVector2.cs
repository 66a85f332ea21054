/// <summary>
/// Integer grid position in two dimensions.
/// </summary>
public class tIVector2
{
	public int x;
	public int y;

	public tIVector2(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
}
