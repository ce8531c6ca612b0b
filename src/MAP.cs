/// <summary>
/// Cell values for MapGenerator.SetMapListNum, which takes an int, hence constants rather than an
/// enum. Grass is a plain field tile with nothing on it.
/// </summary>
public static class MAP {
	public const int Grass = 1;
}
