/*
 * Checks the save storage directly: a new game when there is no file, a save and load round trip,
 * and NewWorld's reset for the next world. The constructor gives each test a fresh temporary
 * persistentDataPath, and the storage reads and writes there.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveTests
{
    readonly ProcessDataStorage storage = new ProcessDataStorage();

    /// <summary>
    /// xUnit runs the constructor for each test, so no test sees another's save.
    /// </summary>
    public SaveTests()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
    }

    static Level At(PlayerData data, int i) => (Level)data.levels[i];

    [Fact]
    public void NewGameWhenThereIsNoSave()
    {
        var data = storage.Load();
        Assert.Equal((1, 1, 3), (data.currentWorld, data.currentLevel, data.healthPoints));
        Assert.True(data.soundsOn && data.musicOn && data.obfStars != 0 && data.obfCoins != 0);
        Assert.Equal(43, data.levels.Count);
        // Of the 43 levels, only level 1 starts available.
        Assert.Equal(new[] { 1 }, Enumerable.Range(0, 43).Where(i => At(data, i).available));
        Assert.Equal((3, 0, 1, 10), (At(data, 5).levelType, At(data, 5).bombs, At(data, 6).levelType, At(data, 6).bombs));
        // Loading without a save does not write one.
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "savedGame.xml")));
    }

    [Fact]
    public void LoadGivesBackWhatSaveWrote()
    {
        var data = storage.Load();
        data.currentLevel = 7;
        data.coins = 26f;
        At(data, 7).available = true;
        At(data, 7).bestTime = 12.5f;
        storage.Save(data);

        // A second storage object has to read the file, so the values come from disk.
        var loaded = new ProcessDataStorage().Load();
        Assert.Equal((7, 26f, 12.5f), (loaded.currentLevel, loaded.coins, At(loaded, 7).bestTime));
        Assert.True(At(loaded, 7).available);
    }

    [Fact]
    public void NewWorldGivesTheNextWorldsTableAtLevelOne()
    {
        var data = storage.Load();
        data.currentLevel = 42;
        data.stars = 21;
        At(data, 3).completed = true;

        // NewWorld takes coins from its argument and keeps stars, but resets the level table.
        var next = storage.NewWorld(2, 39f, data);
        Assert.Equal((2, 1, 39f, 21), (next.currentWorld, next.currentLevel, next.coins, next.stars));
        Assert.False(At(next, 3).completed);
        Assert.True(At(next, 1).available);
        Assert.Equal(10, At(next, 1).bombs);
    }
}
