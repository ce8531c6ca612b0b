/// <summary>
/// Cell values in MapGenerator's MapList that the rails compare against: 1 is a field tile with
/// nothing on it, 2 a prop, chest, mushroom or big decoration.
/// </summary>
public enum SpawnItem {
	NoObstacle = 1,
	Obstacle = 2,
}
