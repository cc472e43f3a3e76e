/*
 * Tests drive a real Game1 one frame at a time. They push keyboard state into MonoGame's
 * non-public Keyboard.SetKeys through reflection and read or overwrite the game's private instance
 * fields by name. The helpers build on each other: NewGame makes a game, Frame runs it, Playing
 * jumps a started game straight into play, and CrashWith forces a game over. Parallel runs are
 * turned off because the tests share the high score file and the static keyboard state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SkiesOfWW2;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// The tests read and write this path directly to check what the game saves and loads next to
    /// the test binaries.
    /// </summary>
    static readonly string HighScoreFile = Path.Combine(AppContext.BaseDirectory, "highscores.txt");

    /// <summary>
    /// Only non-public instance fields are found. A misspelt name makes GetField return null, so
    /// Get and Set then fail with a NullReferenceException.
    /// </summary>
    static FieldInfo Field(string name) => typeof(Game1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
    static T Get<T>(Game1 game, string name) => (T)Field(name).GetValue(game);
    static void Set(Game1 game, string name, object value) => Field(name).SetValue(game, value);
    /// <summary>
    /// The enum is compared by member name, so the tests never need its type.
    /// </summary>
    static string State(Game1 game) => Field("State").GetValue(game).ToString();
    /// <summary>
    /// The string must match a member name of the field's own enum type, or Enum.Parse throws.
    /// </summary>
    static void SetState(Game1 game, string state) => Set(game, "State", Enum.Parse(Field("State").FieldType, state));

    // Holds the given keys down for one frame, as MonoGame's own keyboard reads them
    static void Frame(Game1 game, params Keys[] keys)
    {
        // SetKeys replaces the whole pressed set, so calling Frame with no keys releases
        // everything, and the next press counts as new.
        typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { new List<Keys>(keys) });
        // The first RunOneFrame also initializes the game and loads content before the first
        // Update.
        game.RunOneFrame();
    }

    // One Update a frame, however long the test took between frames
    static Game1 NewGame() => new Game1 { IsFixedTimeStep = false };

    // A started game in the Playing state with no enemies
    static Game1 Playing()
    {
        var game = NewGame();
        // This first frame starts the game. The state is then forced rather than reached through
        // the menu.
        Frame(game);
        SetState(game, "Playing");
        // Enemies present at start are removed so none can collide by chance.
        Get<List<Vector2>>(game, "EnemyPositions").Clear();
        return game;
    }

    // Puts an enemy on the plane of a playing game with the given score, and runs the frame
    static void CrashWith(Game1 game, long score)
    {
        // The state is set again so CrashWith can follow an earlier game over.
        SetState(game, "Playing");
        Set(game, "Score", score);
        // An enemy placed exactly on the player overlaps it whatever the hit boxes are.
        Get<List<Vector2>>(game, "EnemyPositions").Add(Get<Vector2>(game, "PlayerPos"));
        Frame(game);
        Assert.Equal("GameOver", State(game));
    }

    [Fact]
    public void StartLoadsContentAndShowsMainMenu()
    {
        using var game = NewGame();
        Frame(game);
        Assert.Equal("MainMenu", State(game));
    }

    [Fact]
    public void MainMenuMarksAndOpensEntries()
    {
        using var game = NewGame();
        // Down marks the second entry, which menuSelect false stands for.
        Frame(game, Keys.Down);
        Assert.False(Get<bool>(game, "menuSelect"));
        Frame(game, Keys.Enter);
        Assert.Equal("HighScoreList", State(game));

        SetState(game, "MainMenu");
        Frame(game, Keys.Up);
        Assert.True(Get<bool>(game, "menuSelect"));
        Frame(game, Keys.Enter);
        Assert.Equal("Playing", State(game));
    }

    [Fact]
    public void HighScoreListGoesBackOnSpace()
    {
        using var game = NewGame();
        Frame(game);
        SetState(game, "HighScoreList");
        // A frame with no keys leaves the list open.
        Frame(game);
        Assert.Equal("HighScoreList", State(game));
        Frame(game, Keys.Space);
        Assert.Equal("MainMenu", State(game));
    }

    [Fact]
    public void ArrowKeysMoveThePlaneInsideTheWindow()
    {
        using var game = Playing();
        var start = Get<Vector2>(game, "PlayerPos");
        Frame(game, Keys.Left);
        // Each held arrow moves the plane 4 pixels a frame.
        Assert.Equal(start.X - 4, Get<Vector2>(game, "PlayerPos").X);
        Frame(game, Keys.Up);
        Assert.Equal(start.Y - 4, Get<Vector2>(game, "PlayerPos").Y);

        // 200 frames of 4 pixels is 800, far past any edge, so the plane must be clamped. The last
        // step may stop up to 4 short of the limit.
        for (int i = 0; i < 200; i++) Frame(game, Keys.Right, Keys.Down);
        var pos = Get<Vector2>(game, "PlayerPos");
        Assert.InRange(pos.X, 700 - 4, 700);
        Assert.InRange(pos.Y, 404 - 4, 404);

        for (int i = 0; i < 200; i++) Frame(game, Keys.Left, Keys.Up);
        pos = Get<Vector2>(game, "PlayerPos");
        Assert.InRange(pos.X, 0, 4);
        Assert.InRange(pos.Y, 0, 4);
    }

    [Fact]
    public void BulletHitsEnemyForPointsExplosionAndNewEnemies()
    {
        using var game = Playing();
        var bullets = Get<List<Vector2>>(game, "Bullets");
        // Space is released first so the next frame is a fresh press.
        Frame(game);
        Frame(game, Keys.Space);
        Assert.Single(bullets);
        // Holding Space, the next 20 frames fire nothing. The 21st frame after the first shot
        // fires the second bullet.
        for (int i = 0; i < 20; i++) Frame(game, Keys.Space);
        Assert.Single(bullets);
        Frame(game, Keys.Space);
        Assert.Equal(2, bullets.Count);

        var enemies = Get<List<Vector2>>(game, "EnemyPositions");
        // The enemy sits up and left of the bullet, so the moving bullet lands inside it on the
        // next frame.
        enemies.Add(new Vector2(bullets[0].X - 35, bullets[0].Y - 40));
        Frame(game);
        // Only the bullet that hit is removed.
        Assert.Single(bullets);
        // The hit enemy is replaced by one or two new ones, and all of them spawn near the top.
        Assert.InRange(enemies.Count, 1, 2);
        Assert.DoesNotContain(enemies, e => e.Y > 3);
        Assert.Equal(100, Get<long>(game, "Score"));
        var explosions = Get<List<Explosion>>(game, "Explosions");
        Assert.Single(explosions);
        enemies.Clear();
        // The explosion survives the hit frame plus three more and is gone on the fourth.
        for (int i = 0; i < 3; i++) Frame(game);
        Assert.Single(explosions);
        Frame(game);
        Assert.Empty(explosions);
    }

    [Fact]
    public void EnemiesAndIslandsScrollDownAndComeBackAbove()
    {
        using var game = Playing();
        var enemies = Get<List<Vector2>>(game, "EnemyPositions");
        var islands = Get<List<Vector2>>(game, "Islands");
        enemies.Add(new Vector2(0, -200));
        enemies.Add(new Vector2(700, 480 + 65));
        islands[0] = new Vector2(10, 100);
        islands[1] = new Vector2(10, 480 + 65 + 20);
        Frame(game);
        // Enemies fall 3 pixels a frame: -200 becomes -197.
        Assert.Equal(new Vector2(0, -197), enemies[0]);
        // An enemy past the bottom comes back at or above the top, at an X that leaves room on the
        // right.
        Assert.True(enemies[1].Y <= 0 && enemies[1].X <= 800 - 85);
        // Islands fall 2 pixels a frame.
        Assert.Equal(new Vector2(10, 102), islands[0]);
        Assert.True(islands[1].Y < 0);
    }

    [Fact]
    public void CrashEndsGameAndEntersHighScoreInOrder()
    {
        using var game = Playing();
        var list = Get<List<string>>(game, "HighScoreList");
        list.Clear();
        list.AddRange(new[] { "500", "400", "300", "200", "100" });

        // 100 only ties the lowest entry, so it does not enter the list.
        CrashWith(game, 100);
        Assert.False(Get<bool>(game, "newHighScore"));
        Assert.Equal(new[] { "500", "400", "300", "200", "100" }, list);

        CrashWith(game, 350);
        Assert.True(Get<bool>(game, "newHighScore"));
        // 350 goes between 400 and 300, and the old 100 drops off to keep five entries.
        Assert.Equal(new[] { "500", "400", "350", "300", "200" }, list);
        Assert.Contains(Get<List<Explosion>>(game, "Explosions"), e => e.position == Get<Vector2>(game, "PlayerPos"));
    }

    [Fact]
    public void NewHighScoreIsKeptForTheNextStart()
    {
        File.WriteAllLines(HighScoreFile, new[] { "900", "0", "0", "0", "0" });
        using (var game = Playing()) CrashWith(game, 1800);
        // The game over has already saved the new list to the file.
        Assert.Equal(new[] { "1800", "900", "0", "0", "0" }, File.ReadAllLines(HighScoreFile));
        using var next = NewGame();
        Frame(next);
        Assert.Equal(new[] { "1800", "900", "0", "0", "0" }, Get<List<string>>(next, "HighScoreList"));
    }

    [Fact]
    public void AfterGameOverEnterReplaysAndBackspaceGoesToMenuBothReset()
    {
        using var game = Playing();
        var start = Get<Vector2>(game, "PlayerPos");
        foreach (var (key, next) in new[] { (Keys.Enter, "Playing"), (Keys.Back, "MainMenu") })
        {
            // Every field that a restart must reset is dirtied before each key.
            Set(game, "Score", 700L);
            Set(game, "newHighScore", true);
            Set(game, "PlayerPos", new Vector2(5, 5));
            Get<List<Vector2>>(game, "Bullets").Add(new Vector2(1, 1));
            Get<List<Explosion>>(game, "Explosions").Add(new Explosion(1, 1));
            SetState(game, "GameOver");
            Frame(game, key);
            Assert.Equal(next, State(game));
            Assert.Equal(0, Get<long>(game, "Score"));
            Assert.False(Get<bool>(game, "newHighScore"));
            Assert.Equal(start, Get<Vector2>(game, "PlayerPos"));
            // Three fresh enemies are spawned on reset.
            Assert.Equal(3, Get<List<Vector2>>(game, "EnemyPositions").Count);
            Assert.Empty(Get<List<Vector2>>(game, "Bullets"));
            Assert.Empty(Get<List<Explosion>>(game, "Explosions"));
        }
    }

    [Fact]
    public void FirstStartWritesFiveZerosAndLaterStartsReadTheFile()
    {
        // With no file present, the first start creates one holding five zeros.
        File.Delete(HighScoreFile);
        using (var game = NewGame())
        {
            Frame(game);
            Assert.Equal(new[] { "0", "0", "0", "0", "0" }, Get<List<string>>(game, "HighScoreList"));
        }
        Assert.Equal(new[] { "0", "0", "0", "0", "0" }, File.ReadAllLines(HighScoreFile));

        File.WriteAllLines(HighScoreFile, new[] { "5", "4", "3", "2", "1" });
        using (var again = NewGame())
        {
            Frame(again);
            Assert.Equal(new[] { "5", "4", "3", "2", "1" }, Get<List<string>>(again, "HighScoreList"));
        }

        // A file that can't be written: the game plays on with the list in memory
        File.Delete(HighScoreFile);
        // A directory at the file's path makes saving fail.
        Directory.CreateDirectory(HighScoreFile);
        try
        {
            using var game = Playing();
            CrashWith(game, 100);
            // The insert still happens in memory.
            Assert.Equal(new[] { "100", "0", "0", "0", "0" }, Get<List<string>>(game, "HighScoreList"));
        }
        finally { Directory.Delete(HighScoreFile); }
    }
}
