/*
 * Drives whole scenes through the Example runner and checks their results in the scene objects,
 * the UI text and the saved PlayerData. Each test may first shape the save with Prepare, which
 * loads, changes and writes it back, and then Play starts a scene on that save and feeds it steps
 * such as clicks, key presses, waits and game events. Saved reads the file again afterwards, so a
 * test sees what the game itself stored. Play can be called more than once in a test, and each
 * later scene starts from whatever the earlier one saved.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each job run from its start through the example's scenes, then the rules the jobs rest on.
public class GameTests
{
    /// <summary>
    /// xUnit builds a new GameTests for each test, so each test gets its own empty save directory
    /// and starts from a new game.
    /// </summary>
    readonly string save = Directory.CreateTempSubdirectory().FullName;

    /// <summary>
    /// Start must come before the steps: it loads the scene on this test's save, and the steps act
    /// on that scene.
    /// </summary>
    void Play(string scene, params string[] steps)
    {
        Example.Start(save, scene);
        Steps(steps);
    }

    static void Steps(params string[] steps) => Array.ForEach(steps, Example.Step);

    /// <summary>
    /// The path is set first so that the load reads the directory this test's game writes to.
    /// </summary>
    PlayerData Saved()
    {
        Application.persistentDataPath = save;
        return new ProcessDataStorage().Load();
    }

    /// <summary>
    /// Changes only reach a scene started after this call, because the game reads the save when
    /// Play starts it.
    /// </summary>
    void Prepare(Action<PlayerData> change)
    {
        var data = Saved();
        change(data);
        new ProcessDataStorage().Save(data);
    }

    /// <summary>
    /// Marking the level available is part of the setup, because PlayIsRefused shows that the game
    /// will not play an unavailable level.
    /// </summary>
    static void PlayLevel(PlayerData data, int level)
    {
        data.currentLevel = level;
        At(data, level).available = true;
    }

    /// <summary>
    /// The levels list needs a cast to Level before its fields can be set.
    /// </summary>
    static Level At(PlayerData data, int i) => (Level)data.levels[i];
    static bool Shown(string name) => GameObject.Find(name) != null;
    static string Words(string name) => GameObject.Find(name).GetComponent<Text>().text;
    static GameObject Jumper => GameObject.Find("Jumper");
    static Vector2 Velocity => Jumper.GetComponent<Rigidbody2D>().velocity;
    /// <summary>
    /// Spawned copies carry the "(Clone)" suffix, so Count("spit") counts objects named
    /// "spit(Clone)".
    /// </summary>
    static int Count(string name) => Host.objects.Count(g => g.name == name + "(Clone)");

    // A tap that many units below the jumper.
    static void TapBelowJumper(float units)
    {
        // The world point below the jumper becomes a screen point, and Invariant keeps a dot as
        // the decimal separator whatever the culture.
        var p = Camera.main.WorldToScreenPoint(Jumper.transform.position - new Vector3(0f, units, 0f));
        Example.Step(FormattableString.Invariant($"click:{p.x},{p.y}"));
    }

    [Fact]
    public void StoryAdvancesByClicksOrEveryThreeSecondsThenLoadsTheMap()
    {
        Play("StoryScreenStart", "click:1,1");
        Assert.True(Shown("Text1"));
        // After 185 waited steps, with no click, the story has moved on by itself.
        Steps("wait:185");
        Assert.True(Shown("Image2") && !Shown("Text1"));
        // Three more clicks still leave the story running, and the fourth one loads the map.
        Steps("click:1,1", "click:1,1", "click:1,1");
        Assert.Equal("StoryScreenStart", Host.scene);
        Steps("click:1,1");
        Assert.Equal("WorldMap", Host.scene);
    }

    [Fact]
    public void ClickingAnAvailableLevelPointMovesTheMarkerAndSavesTheLevel()
    {
        Prepare(data => At(data, 3).available = true);
        // Level 2's point at 144,92 is not yet available, and a uiclick on level 3's point leaves
        // the marker and the save alone, so the level stays 1.
        Play("WorldMap", "click:144,92", "uiclick:240,92");
        Assert.Equal(-7.6f, GameObject.Find("jumperIcon").transform.position.y, 3);
        Assert.Equal(1, Saved().currentLevel);
        Steps("click:240,92");
        Assert.Equal(GameObject.Find("point3").transform.position.x, GameObject.Find("jumperIcon").transform.position.x);
        Assert.Equal(3, Saved().currentLevel);
        // The lock click opens the unlock panel, so the next click on level 1's point is ignored
        // and the saved level stays 3.
        Steps("click:385,766", "click:47,92");
        Assert.Equal(3, Saved().currentLevel);
    }

    [Fact]
    public void TheMarkerShowsTheLevelInfoAndPlayLoadsTheLevel()
    {
        Play("WorldMap", "click:240,34");
        Assert.Equal("Level 1 - 1", Words("UITextLevelName"));
        Assert.Equal("Time: 20 | Best: 0", Words("UITextLevelRecordTime"));
        Assert.Equal("Bombs: 5 | Best: 0", Words("UITextLevelRecordBombs"));
        // Escape and the Menu key both close the info menu, and after each one the marker click
        // opens it again.
        Steps("key:Escape");
        Assert.False(Shown("UILevelInfoMenu"));
        Steps("click:240,34", "key:Menu");
        Assert.False(Shown("UILevelInfoMenu"));
        Steps("click:240,34", "press:play");
        Assert.Equal("Main", Host.scene);
    }

    [Theory]
    [InlineData("unavailable")]
    [InlineData("locked")]
    [InlineData("played bonus")]
    public void PlayIsRefused(string why)
    {
        Prepare(data =>
        {
            if (why == "unavailable") At(data, 1).available = false;
            if (why == "locked") At(data, 1).locked = true;
            // A bonus level that is current and already completed is refused.
            if (why == "played bonus") { PlayLevel(data, 5); At(data, 5).completed = true; }
        });
        Play("WorldMap", "click:240,34", "press:play");
        Assert.Equal("WorldMap", Host.scene);
    }

    [Fact]
    public void TheLockOpensTheUnlockPanelUnlessAMenuIsOpen()
    {
        Play("WorldMap", "click:385,766");
        Assert.True(Shown("UILevelUnlockMenu"));
        // With the info menu open from the marker click, a click on the lock does not open the
        // unlock panel.
        Steps("press:unlockclose", "click:240,34", "click:385,766");
        Assert.False(Shown("UILevelUnlockMenu"));
        Steps("key:Escape", "click:385,766", "key:Escape");
        Assert.False(Shown("UILevelUnlockMenu"));
    }

    [Fact]
    public void ALevelStartsWithItsTutorialAndATapThrowsTheJumperUp()
    {
        Play("Main");
        Assert.Equal("Level 1-1", Words("levelNumberText"));
        // Level 1 starts with the first help panel shown and shows its bombs as unlimited.
        Assert.True(Shown("PanelFirstHelp") && !Shown("PanelBombsLimit") && MainController.mainController.UIBombsInfinity.activeSelf);
        Assert.Equal("world1-1", GameObject.Find("background1").GetComponent<Renderer>().sharedMaterial.name);
        Assert.Equal(2f, Jumper.transform.position.y, 1);
        TapBelowJumper(1f);
        // While help is shown a tap does not launch the jumper, which keeps falling.
        Assert.True(Velocity.y < 0f);
        Steps("press:help");
        TapBelowJumper(1f);
        Assert.True(Velocity.y > 9f);
        Steps("wait:40");
        Assert.True(Camera.main.transform.position.y > 5.5f);
        // The camera follows the jumper up, keeping it no more than 0.2 units above the camera's
        // centre.
        Assert.InRange(Jumper.transform.position.y - Camera.main.transform.position.y, 0f, 0.2f);
        // The background moves at 0.75 of the camera's rise, so a camera at 7.3 puts it at 0.75 ×
        // 2.0 = 1.5.
        Assert.Equal(0.75f * (Camera.main.transform.position.y - 5.3f), GameObject.Find("background1").transform.position.y, 3);
        Jumper.transform.position = new Vector3(130f, 6f, 0f);
        Steps("wait:1");
        // A jumper placed at x 130 is clamped back to 119 within one step.
        Assert.Equal(119f, Jumper.transform.position.x);
    }

    [Fact]
    public void BombsAreCountedWithACooldownAndPushLessWithDistance()
    {
        // Level 6 has 10 bombs, so the counter reads "n/10".
        Prepare(data => PlayLevel(data, 6));
        Play("Main", "press:help");
        TapBelowJumper(1f);
        var near = Velocity.y;
        TapBelowJumper(1f);
        // Two quick taps use only one bomb, because the second falls inside the cooldown.
        Assert.Equal("1/10", Words("UIBombCountText"));
        Steps("wait:60");
        Assert.Equal("0:1:0", Words("timerText"));
        var before = Velocity.y;
        TapBelowJumper(2f);
        // The tap 2 units below pushes less than the one 1 unit below, but still by at least 1.
        Assert.InRange(Velocity.y - before, 1f, near - 2f);
        Steps("wait:30");
        before = Velocity.y;
        TapBelowJumper(4f);
        // The tap 4 units below changes the velocity only by one step of gravity, 9.81 / 60, so it
        // gives no push, yet the counter shows that its bomb was used.
        Assert.Equal(before - 9.81f / 60f, Velocity.y, 3);
        Assert.Equal("3/10", Words("UIBombCountText"));
    }

    [Fact]
    public void PauseStopsTimeUntilResumed()
    {
        Play("Main", "key:Escape");
        Assert.True(Shown("UIGameMenu"));
        var y = Jumper.transform.position.y;
        Steps("wait:30");
        // While the game menu is open the jumper does not move.
        Assert.Equal(y, Jumper.transform.position.y);
        Steps("press:pause");
        Assert.False(Shown("UIGameMenu"));
        Assert.True(Jumper.transform.position.y < y);
        Steps("key:Pause");
        Assert.True(Shown("UIGameMenu"));
    }

    [Fact]
    public void AHitEmptiesAHeartAndBlinksWithNoDamageMeanwhile()
    {
        Play("Main");
        // With gravity off the jumper stays in place, so only the hit steps change its hearts.
        Physics2D.gravity = new Vector2(0f, 0f);
        // The second hit lands during the blink, so only heart3 empties.
        Steps("hit", "hit");
        Assert.Equal("heartEmpty", GameObject.Find("heart3").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("heartFull", GameObject.Find("heart2").GetComponent<SpriteRenderer>().sprite.name);
        Assert.StartsWith("damage", SoundManager.instance.efxSource.clip.name);
        Steps("wait:180", "hit");
        Assert.Equal("heartEmpty", GameObject.Find("heart2").GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void TheLevelFailsByLosingTheLastHeartByAFallOrWithNoBombsLeftWhileStill()
    {
        Prepare(data => data.healthPoints = 1);
        Play("Main");
        Physics2D.gravity = new Vector2(0f, 0f);
        // With one heart, the fail menu appears between 85 and 95 steps after the hit.
        Steps("hit", "wait:85");
        Assert.False(Shown("UILevelFailMenu"));
        Steps("wait:10");
        Assert.True(Shown("UILevelFailMenu"));

        // The same scene started again with gravity and no input falls, and fails between 100 and
        // 160 steps in.
        Play("Main", "wait:100");
        Assert.False(Shown("UILevelFailMenu"));
        Steps("wait:60");
        Assert.True(Shown("UILevelFailMenu"));

        Prepare(data => { PlayLevel(data, 6); At(data, 6).bombs = 1; });
        Play("Main", "press:help");
        Physics2D.gravity = new Vector2(0f, 0f);
        Jumper.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
        // The last bomb, set off too far below to push, leaves the jumper still, which fails the
        // level one step later.
        TapBelowJumper(5f);
        Steps("wait:1");
        Assert.True(Shown("UILevelFailMenu"));
    }

    [Fact]
    public void CompletingALevelShowsTheResultAndGrantsEachStarOnce()
    {
        // A challenge time of 0.1 cannot be met, so this run earns two stars and not the time
        // star.
        Prepare(data => { PlayLevel(data, 6); At(data, 6).challengeTime = 0.1f; });
        Play("Main", "press:help");
        TapBelowJumper(1f);
        Steps("wait:30", "goal");
        Assert.True(Shown("UILevelEndMenu"));
        Assert.Equal("Bombs used: 1\nBest result: 10", Words("UIResultBombs"));
        // The 30 steps between the tap and the goal give a level time of 0.5.
        Assert.StartsWith("Level time: 0.5\nBest result: 0.", Words("UIResultTime"));
        var saved = Saved();
        // Stars are stored as multiples of obfStars, so two stars read 2 × obfStars.
        Assert.Equal((2 * saved.obfStars, 1), (saved.stars, At(saved, 6).bestBombs));
        Assert.Equal(0.5f, At(saved, 6).bestTime, 1);
        Assert.True(At(saved, 6).completed && At(saved, 7).available);

        // With an easy challenge time, the first replay adds the third star and the second replay
        // adds nothing, ending at 3 × obfStars.
        Prepare(data => At(data, 6).challengeTime = 20f);
        Play("Main", "goal");
        Play("Main", "goal");
        saved = Saved();
        Assert.Equal(3 * saved.obfStars, saved.stars);
    }

    [Fact]
    public void CompletingTheLevelBeforeABonusUnlocksBoth()
    {
        Prepare(data => PlayLevel(data, 4));
        Play("Main", "goal");
        var saved = Saved();
        // Finishing level 4 opens both level 5 and level 6, but not level 7.
        Assert.True(At(saved, 5).available && At(saved, 6).available && !At(saved, 7).available);
    }

    [Fact]
    public void BestBombsCountTheLevelsExtraBombs()
    {
        // With 5 bombs and 2 extra, using one bomb still records a best of 1, below the stored 5.
        Prepare(data => { PlayLevel(data, 6); At(data, 6).bombs = 5; At(data, 6).bestBombs = 5; At(data, 6).additionalBombs = 2; });
        Play("Main", "press:help");
        TapBelowJumper(1f);
        Steps("goal");
        Assert.StartsWith("Bombs used: 1", Words("UIResultBombs"));
        Assert.Equal(1, At(Saved(), 6).bestBombs);
    }

    [Fact]
    public void ATimeLimitIsFirstShownInTenths()
    {
        Prepare(data => { PlayLevel(data, 10); At(data, 10).timeLimit = 20.5f; });
        Play("Main");
        // A limit of 20.5 is shown as minutes, seconds and tenths: "0:20:5".
        Assert.Equal("0:20:5", Words("timerText"));
    }

    [Fact]
    public void ABonusLevelIsPlayedAtItsStartAndCountsDownToTheCoinsCollected()
    {
        Prepare(data => PlayLevel(data, 5));
        Play("Main", "press:help");
        Physics2D.gravity = new Vector2(0f, 0f);
        var saved = Saved();
        // Starting bonus level 5 saves level 6 as current and closes the bonus straight away, so
        // it cannot be played again, and restart is disabled.
        Assert.Equal(6, saved.currentLevel);
        Assert.True(At(saved, 5).completed && !At(saved, 5).available);
        Assert.False(MainController.mainController.RestartButton.interactable);
        TapBelowJumper(1f);
        Steps("coin", "coin", "wait:60");
        Assert.Equal("0:18:9", Words("timerText"));
        Steps("wait:1140");
        Assert.True(Shown("UIBonusLevelEndMenu"));
        Assert.Equal("Coins collected: 2", Words("UIResultCoinsCollected"));
        // The saved coins equal the coins collected times obfCoins, which is taken from the load
        // made before the coins.
        Assert.Equal(2f * saved.obfCoins, Saved().coins);
    }

    [Fact]
    public void TheBonusLevelsIndexStepsBackWhenTheNextLevelHasType2()
    {
        Prepare(data => { PlayLevel(data, 5); At(data, 6).levelType = 2; });
        Play("Main");
        // When the level after the bonus is type 2, the saved current level becomes 4.
        Assert.Equal(4, Saved().currentLevel);
    }

    [Fact]
    public void NextLeadsToTheNextLevelThenTheNextWorldThenTheEndStory()
    {
        Play("Main", "goal", "press:next");
        Assert.Equal("WorldMap", Host.scene);
        Assert.Equal(2, Saved().currentLevel);

        Prepare(data => PlayLevel(data, 41));
        Play("Main", "goal", "press:next");
        Assert.Equal("WorldMap", Host.scene);
        Assert.Equal((2, 1), (Saved().currentWorld, Saved().currentLevel));

        // NewWorld switches the save to world 3, so finishing its level 41 leads to the end story
        // with time running at normal speed.
        Prepare(data => { new ProcessDataStorage().NewWorld(3, 0f, data); PlayLevel(data, 41); });
        Play("Main", "goal", "press:next");
        Assert.Equal("StoryScreenEnd", Host.scene);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void AfterALevelRestartMapAndExit()
    {
        Play("Main", "goal", "press:restart");
        Assert.Equal("Main", Host.scene);
        Assert.False(Shown("UILevelEndMenu"));
        Steps("goal", "press:map");
        Assert.Equal("WorldMap", Host.scene);
        Play("Main", "key:Escape", "press:exit");
        // Exit in the pause menu asks the application to quit.
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void ThePlatformMoves()
    {
        Play("Main", "wait:30");
        var platform = GameObject.Find("platform").transform.position;
        Assert.True(platform.x < 3f);
        // The platform moves left of x 3 while staying at height 4.
        Assert.Equal(4f, platform.y);
    }

    [Fact]
    public void TheFlowerSpitsAtTheJumperOnItsFacingSideEveryFourSeconds()
    {
        Play("Main");
        Physics2D.gravity = new Vector2(0f, 0f);
        Jumper.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
        Assert.True(GameObject.Find("flower").GetComponent<Animator>().GetBool("SpitState"));
        Steps("wait:30");
        Assert.Equal(1, Count("spit"));
        // The first spit flies toward negative x, the side where the jumper starts.
        Assert.True(Host.objects.First(g => g.name == "spit(Clone)").GetComponent<Rigidbody2D>().velocity.x < 0f);
        Steps("wait:180");
        Assert.Equal(1, Count("spit"));
        // The count stays at 1 through 270 steps while the jumper is on the flower's other side,
        // and a new spit comes once it returns.
        Jumper.transform.position = new Vector3(3f, 2f, 0f);
        Steps("wait:60");
        Assert.Equal(1, Count("spit"));
        Jumper.transform.position = new Vector3(0f, 2f, 0f);
        Steps("wait:30");
        Assert.Equal(2, Count("spit"));
    }

    [Fact]
    public void TheVolcanoEruptsTheFirstFourSecondsOfEveryTen()
    {
        Play("Main");
        Physics2D.gravity = new Vector2(0f, 0f);
        Steps("wait:300");
        var eruption = Count("lava");
        // After 300 steps there are 30 to 41 lava pieces, none are added by step 540, and more
        // follow by step 630.
        Assert.InRange(eruption, 30, 41);
        Steps("wait:240");
        Assert.Equal(eruption, Count("lava"));
        Steps("wait:90");
        Assert.True(Count("lava") > eruption);
    }

    [Fact]
    public void EndStoryShowsTheTextsThenCreditsThenTheMainMenu()
    {
        // Two clicks show both end texts, the third replaces them with the credits, and the fourth
        // loads the main menu.
        Play("StoryScreenEnd", "click:1,1", "click:1,1");
        Assert.True(Shown("TextEnd") && Shown("TextEnd1"));
        Steps("click:1,1");
        Assert.True(Shown("TextCredits") && !Shown("TextEnd"));
        Steps("click:1,1");
        Assert.Equal("MainMenu", Host.scene);
    }

    [Fact]
    public void ProgressLastsAcrossRuns()
    {
        Play("Main", "goal");
        // Finishing level 1 saved level 2 as available, so this new run can select its point.
        Play("WorldMap", "click:144,92");
        Assert.Equal(2, Saved().currentLevel);
    }

    [Fact]
    public void MusicPlaysWhenOnAndTheStoriesPlayTheirTheme()
    {
        Play("Main");
        Assert.StartsWith("track", SoundManager.instance.musicSource.clip.name);
        Play("StoryScreenStart");
        Assert.Equal("storyTheme", SoundManager.instance.musicSource.clip.name);
        Prepare(data => { data.soundsOn = false; data.musicOn = false; });
        Play("StoryScreenStart");
        // With music off, neither the story nor a level plays music.
        Assert.False(SoundManager.instance.musicSource.isPlaying);
        Play("Main");
        Assert.False(SoundManager.instance.musicSource.isPlaying);
    }

    [Fact]
    public void ANarrowScreenGrowsTheCameraRaisesItsStartAndScalesTheUI()
    {
        // A 360 by 800 screen is used in place of the default size.
        Example.Start(save, "Main", 360, 800);
        var camera = Camera.main;
        // The size is 400 / 48.16 × 4 / 3, about 11.074, and the camera's height below is 5.3 +
        // 11.074 − 8.3, about 8.074.
        Assert.Equal(400f / 48.16f * 4f / 3f, camera.orthographicSize, 3);
        Assert.Equal(5.3f + camera.orthographicSize - 8.3f, camera.transform.position.y, 3);
        Assert.Equal(0.75f, MainController.mainController.Panels[9].transform.localScale.x);
        Assert.Equal(27.6f, GameObject.Find("CornerPanel").transform.position.x, 3);
    }
}
