using System.Collections;

[System.Serializable]
public class PlayerData
{
	public ArrayList levels; // of Level
	public int currentLevel;
	public int currentWorld;
	public int healthPoints;
	public bool permanentHP;
	public bool soundsOn;
	public bool musicOn;
	public int stars; // stored multiplied by obfStars
	public int obfStars;
	public float coins; // stored multiplied by obfCoins
	public int obfCoins;
}
