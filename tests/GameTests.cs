/*
 * Tests Core's Game singleton through its public calls, without the host. The constructor puts the
 * shared instance back into a known state before each test. It records tile changes and collected
 * treasure as strings, loads a three-level overview, initializes Normal mode without a settings
 * path and starts level 1. Walk flags a way step by step from the player's tile, then calls
 * MoveToNextWaypoint until Finished. The tests compare the recorded strings, tiles and level list
 * with the rules.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core;
using Xunit;
using Vector2 = Core.Vector2;

/// <summary>The rules of Core's Game that the jobs rest on.</summary>
public class GameTests
{
    /// <summary>
    /// Each level line reads id, width, height, seed and unlocked flag, so "1 10 6 42 1" becomes
    /// level 1, 10x6, seed 42, unlocked, as the first test asserts; the blank line adds no level.
    /// </summary>
    private const string Overview = "1 10 6 42 1\r\n\r\n2 10 6 7 0\r\n3 8 5 9 0\r\n";
    private static readonly Dictionary<Direction, Direction> Opposite = new Dictionary<Direction, Direction>
    {
        { Direction.Left, Direction.Right }, { Direction.Right, Direction.Left }, { Direction.Up, Direction.Down }, { Direction.Down, Direction.Up }
    };
    /// <summary>
    /// Every test gets this same instance, so the constructor reloads and restarts it; Play's
    /// assembly attribute keeps tests from running at once.
    /// </summary>
    private readonly Game game = Game.GetInstance();
    private readonly List<string> changed = new List<string>();
    private readonly List<string> collected = new List<string>();

    public GameTests()
    {
        game.RegisterLogger(null);
        game.RegisterNewMazeGeneratedCallback(null);
        game.RegisterTileChangedCallback(info => changed.Add(info.Location + " " + info.Flag));
        game.RegisterCollectedTreasureCallback((location, type) => collected.Add(location + " " + type));
        game.LoadLevelOverviewFromString(Overview);
        // The overview is loaded first so that Initialize and Start work on these three levels;
        // after Start the player stands on the start tile at (0,0), flagged Current.
        game.Initialize(null, GameMode.Normal, 0.5f);
        game.Start();
    }

    private void Walk(List<Direction> way)
    {
        way.ForEach(d => game.FlagNeighbour(d, TileFlag.Current));
        while (!game.Finished)
        {
            game.MoveToNextWaypoint();
        }
    }

    [Fact]
    public void OverviewGivesTheLevelsAndTheirUnlockedState()
    {
        Assert.Equal(new[] { "1 10x6 42 True", "2 10x6 7 False", "3 8x5 9 False" },
            game.GetAllLevels().Select(l => l.Id + " " + l.Width + "x" + l.Height + " " + l.Seed + " " + l.Unlocked));
        Assert.Equal(new Vector2(10, 6), game.GetSize());
    }

    [Fact]
    public void MazeIsPerfectItsSidesAgreeAndItsSeedRepeatsIt()
    {
        List<Tile> tiles = Play.Tiles(game).ToList();
        int openSides = 0;
        foreach (Tile tile in tiles)
        {
            // Each open side must lead to a tile that is open on the facing side, so every passage
            // is counted once from each end.
            foreach (Direction side in Play.Sides.Where(d => tile.Directions.HasFlag(d)))
            {
                Vector2 next = Play.Step(tile.Location, side);
                Tile neighbour = game.GetTile(next.X, next.Y);
                Assert.True(neighbour.Directions.HasFlag(Opposite[side]));
                openSides++;
            }
        }
        // A tree: every tile reached from the start, with one fewer passage than tiles.
        Assert.All(tiles, t => Play.Way(game, new Vector2(0, 0), t.Location));
        // Way dequeues from an empty queue, and throws, when a tile can't be reached, so the line
        // above proves every tile is connected; with 10x6 = 60 tiles a tree has 59 passages, that
        // is 118 open sides.
        Assert.Equal(tiles.Count - 1, openSides / 2);
        // OrderBy sorts by the TileType values, so this expected order holds only while the enum
        // lists Start, Finish, Treasure and Coin in that order.
        Assert.Equal(new[] { TileType.Start, TileType.Finish, TileType.Treasure, TileType.Coin, TileType.Coin, TileType.Coin },
            tiles.Where(t => t.Type != TileType.Floor).Select(t => t.Type).OrderBy(t => t));
        Assert.Equal(TileType.Start, game.GetTile(0, 0).Type);
        Assert.Equal(TileFlag.Current, game.GetTile(0, 0).Flag);
        Assert.True(Play.Way(game, new Vector2(0, 0), Play.Locate(game, TileType.Finish)).Count >= tiles.Max(t => Play.Way(game, new Vector2(0, 0), t.Location).Count));

        string maze = string.Join(",", tiles.Select(t => t.Directions + " " + t.Type));
        // Another seed gives a different maze, and seed 42, level 1's, gives back the first maze
        // tile for tile.
        game.Generate(7);
        Assert.NotEqual(maze, string.Join(",", Play.Tiles(game).Select(t => t.Directions + " " + t.Type)));
        game.Generate(42);
        Assert.Equal(maze, string.Join(",", Play.Tiles(game).Select(t => t.Directions + " " + t.Type)));
    }

    [Fact]
    public void FlagNeighbourPassesOpenSidesOnly()
    {
        Tile start = game.GetTile(0, 0);
        Direction wall = Play.Sides.First(d => !start.Directions.HasFlag(d));
        // Flagging through a closed side must raise no tile-changed callback.
        game.FlagNeighbour(wall, TileFlag.Current);
        Assert.Empty(changed);

        Direction open = Play.Sides.First(d => start.Directions.HasFlag(d));
        game.FlagNeighbour(open, TileFlag.Current);
        Vector2 next = Play.Step(start.Location, open);
        // Exactly one change is reported, as location and flag, for the tile beyond the open side.
        Assert.Equal(new[] { next + " Current" }, changed);
        Assert.Equal(TileFlag.Current, game.GetTile(next.X, next.Y).Flag);
    }

    [Fact]
    public void TreasureIsCollectedOnce()
    {
        Vector2 chest = Play.Locate(game, TileType.Treasure);
        List<Direction> there = Play.Way(game, new Vector2(0, 0), chest);
        List<Direction> back = Play.Way(game, chest, new Vector2(0, 0));
        // Going to the chest, back to the start and out again passes the chest twice, yet it must
        // be collected once; the way ends on the chest, so the player stands there.
        Walk(there.Concat(back).Concat(there).ToList());

        Assert.Contains(chest + " Chest", collected);
        Assert.Equal(collected.Distinct(), collected);
        Assert.Equal(TileType.Floor, game.GetTile(chest.X, chest.Y).Type);
        Assert.Equal(chest.X, game.GetPlayerLocation().X);
        Assert.Equal(chest.Y, game.GetPlayerLocation().Y);
    }

    [Fact]
    public void WayEndingBeforeTheFinishLosesTheLevel()
    {
        // After Walk with no way the game still runs; one more move, with the player short of the
        // finish, stops it and level 2 stays locked.
        Walk(new List<Direction>());
        Assert.True(game.Running);
        game.MoveToNextWaypoint();
        Assert.False(game.Running);
        Assert.False(game.GetAllLevels()[1].Unlocked);
    }

    [Fact]
    public void FinishUnlocksTheNextLevelAndSavesIt()
    {
        string settings = Path.GetTempFileName();
        // GetTempFileName creates the file, so deleting it leaves a fresh path with no saved
        // settings in it.
        File.Delete(settings);
        try
        {
            game.Initialize(settings, GameMode.Normal, 0.5f);
            Walk(Play.Way(game, new Vector2(0, 0), Play.Locate(game, TileType.Finish)));
            Assert.True(game.GetAllLevels()[1].Unlocked);
            Assert.False(game.GetAllLevels()[2].Unlocked);

            // Reloading the overview puts the unlocked flags back to the string's; Initialize with
            // the same path then reads level 2's unlock back from the file.
            game.LoadLevelOverviewFromString(Overview);
            Assert.False(game.GetAllLevels()[1].Unlocked);
            game.Initialize(settings, GameMode.Normal, 0.05f);
            Assert.Equal(new[] { true, true, false }, game.GetAllLevels().Select(l => l.Unlocked));
        }
        finally
        {
            File.Delete(settings);
        }
    }
}
