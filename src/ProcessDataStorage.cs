using System.Collections;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class ProcessDataStorage
{
	static readonly XmlSerializer serializer = new XmlSerializer(typeof(PlayerData), new[] { typeof(Level) });

	int worldLevels = 41;

	string SavePath()
	{
		return Path.Combine(Application.persistentDataPath, "savedGame.xml");
	}

	// The saved game, or a new game when there is none.
	public PlayerData Load()
	{
		if (!File.Exists(SavePath())) {
			PlayerData data = new PlayerData();
			data.healthPoints = 3;
			data.soundsOn = true;
			data.musicOn = true;
			data.obfStars = 7;
			data.obfCoins = 13;
			return NewWorld(1, 0f, data);
		}
		using (FileStream file = File.OpenRead(SavePath())) {
			return (PlayerData)serializer.Deserialize(file);
		}
	}

	public void Save(PlayerData data)
	{
		using (FileStream file = File.Create(SavePath())) {
			serializer.Serialize(file, data);
		}
	}

	// A fresh level table of the world, at level 1. Entry 0 is unused, 1..41 are the levels and
	// 42 is the way on to the next world. Every fifth level is a bonus level; world 1 starts with
	// five levels of unlimited bombs.
	public PlayerData NewWorld(int world, float coins, PlayerData data)
	{
		data.levels = new ArrayList();
		for (int i = 0; i <= worldLevels + 1; i++) {
			Level level = new Level();
			level.levelType = (i > 0 && i % 5 == 0) ? 3 : 1;
			level.bombs = (world == 1 && i <= 5) ? 0 : 10;
			level.bestBombs = level.bombs;
			level.timeLimit = (level.levelType == 3) ? 20f : 0f;
			level.locationType = 1 + i % 3;
			level.start_y = 2f;
			level.challengeTime = 20f;
			level.challengeBombs = 5;
			level.available = (i == 1);
			data.levels.Add(level);
		}
		data.currentWorld = world;
		data.currentLevel = 1;
		data.coins = coins;
		return data;
	}
}
