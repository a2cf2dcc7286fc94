/// <summary>
/// Serializable record of one level's settings and the player's results on it; ProcessDataStorage
/// builds a table of these for each world, and XmlSerializer stores them inside PlayerData.
/// </summary>
[System.Serializable]
public class Level
{
	public int bombs;
	public int additionalBombs;
	public bool powerBombs;
	public int locationType;
	public float start_x;
	public float start_y;
	public float timeLimit;
	public int additionalHP;
	public int levelType; // 3 - bonus level
	public bool available;
	public bool completed;
	public bool locked;
	public float bestTime;
	public int bestBombs;
	public float challengeTime;
	public int challengeBombs;
	public int starsCollected;
	public bool challengeTimeCompleted;
	public bool challengeBombsCompleted;
}
