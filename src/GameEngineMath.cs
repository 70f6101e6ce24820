/// <summary>
/// Math helpers.
/// </summary>
public class GameEngineMath
{
	/// <summary>
	/// Maps value linearly from the range srcMin..srcMax onto dstMin..dstMax; e.g. 480 in 320..640
	/// gives 0.75 in 0.5..1.
	/// </summary>
	public static float ScaleValueWithSource(float value, float srcMin, float srcMax, float dstMin, float dstMax)
	{
		return dstMin + (value - srcMin) * (dstMax - dstMin) / (srcMax - srcMin);
	}
}
