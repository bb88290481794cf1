using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core;
using Host;
using UnityEngine;
using Xunit;
using Vector2 = Core.Vector2;

/// <summary>One test a job, driving the program with the host's commands.</summary>
public class JobTests : Play
{
    /// <summary>
    /// The start tile, which GameTests checks is at (0,0).
    /// </summary>
    private static readonly Vector2 Start = new Vector2(0, 0);

    /// <summary>
    /// Writes the count and then each id as 32-bit integers, so SaveUnlocked(1, 2) gives 2, 1, 2;
    /// after the Normal Mode click the game finds level 2 unlocked.
    /// </summary>
    private static void SaveUnlocked(params int[] ids)
    {
        using (BinaryWriter writer = new BinaryWriter(File.Create("settings.bin")))
        {
            writer.Write(ids.Length);
            ids.ToList().ForEach(writer.Write);
        }
    }

    /// <summary>
    /// Tiles and the objects standing on them are placed at their tile location in world units, so
    /// the cast, which cuts toward zero, gives the tile.
    /// </summary>
    private static Vector2 Place(GameObject o)
    {
        return new Vector2((int)o.transform.position.x, (int)o.transform.position.y);
    }

    private string Maze()
    {
        return string.Join(",", Tiles(game).Select(t => t.Directions + " " + t.Type));
    }

    /// <summary>Marks one open step from the start and checks that the tile it reaches turns Current.</summary>
    private Vector2 MarkFirstStep(string gesture)
    {
        Direction open = Sides.First(d => game.GetTile(0, 0).Directions.HasFlag(d));
        Vector2 next = Mark(gesture, Start, new List<Direction> { open });
        Assert.Equal(TileFlag.Current, game.GetTile(next.X, next.Y).Flag);
        Assert.EndsWith("current", TileObject(next).GetComponent<SpriteRenderer>().sprite.name);
        return next;
    }

    [Fact]
    public void MainMenuNormalModeInitializesTheGameAndBackReturns()
    {
        SaveUnlocked(1, 2);
        Click("Normal Mode 0");
        Assert.NotNull(Drawn("Select Level"));
        Assert.Null(Drawn("Exit"));
        Assert.True(game.GetAllLevels()[1].Unlocked);

        Click("Back");
        Click("Dark Mode 1");
        Click("Back");
        Assert.NotNull(Drawn("Normal Mode 2"));
        Assert.NotNull(Drawn("Exit"));

        // On a smaller screen the submenu is scaled once, like the main menu.
        Screen.width = 1280;
        Screen.height = 720;
        Do("wait 1");
        Click("Normal Mode 2");
        // The assertions put the button's middle at half of the 1280 width and its y at half of
        // the 720 height.
        Rect select = Drawn("Select Level").rect;
        Assert.Equal(640, select.x + select.width / 2, 3);
        Assert.Equal(360, select.y, 3);
    }

    [Fact]
    public void CreditsDarkModeAndEndlessModeOpenAndBackReturns()
    {
        foreach (string button in new[] { "Credits", "Dark Mode 0", "Endless Mode" })
        {
            Click(button);
            Assert.Null(Drawn("Exit"));
            // Credits draws a label mentioning Programming; both modes draw Select Level.
            Assert.True(button == "Credits" ? Engine.Drawn.Any(d => d.kind == "label" && d.text.Contains("Programming")) : Drawn("Select Level") != null);
            Click("Back");
            Assert.NotNull(Drawn("Exit"));
        }
    }

    [Fact]
    public void SelectLevelListsTheUnlockedLevelsAndOpensTheChosenMaze()
    {
        // Only level 2 is saved, yet the list shows level 1 as well and not level 3.
        SaveUnlocked(2);
        Click("Normal Mode 0");
        Click("Select Level");
        Assert.NotNull(Drawn("1"));
        Assert.Null(Drawn("3"));

        Click("2");
        Assert.NotNull(Find("Maze").GetComponent<Test>());
        string maze = Maze();
        // Loading level 2 again must rebuild the same maze, which shows the scene held level 2's
        // seeded maze.
        game.LoadLevel(2);
        Assert.Equal(maze, Maze());
    }

    [Fact]
    public void ExitQuits()
    {
        Rect exit = Drawn("Exit").rect;
        Assert.False(Do("click " + (exit.x + 1) + " " + (exit.y + 1)));
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void MazeSceneDrawsEveryTileAndWhatStandsOnIt()
    {
        OpenLevel("1");
        // Expected z angles for tiles by their open sides; corners and tiles with three or four
        // open sides go unchecked.
        Dictionary<Direction, float> rotations = new Dictionary<Direction, float>
        {
            { Direction.Right, 90 }, { Direction.Left, -90 }, { Direction.Up, -180 }, { Direction.Down, 0 },
            { Direction.Left | Direction.Right, -90 }, { Direction.Up | Direction.Down, -180 }
        };
        foreach (Tile tile in Tiles(game))
        {
            GameObject drawn = TileObject(tile.Location);
            int sides = tile.Directions.Count();
            // The sprite set follows the count of open sides: one is deadend, three 2corner, four
            // 4corner, and two is 2side when they face each other, else corner; Up|Down gives
            // 2side_ at -180 degrees.
            string set = sides == 1 ? "deadend" : sides == 3 ? "2corner" : sides == 4 ? "4corner" : tile.Directions.Opposites() ? "2side" : "corner";
            string state = tile.Location.Equals(Start) ? "current" : "floor";
            Assert.StartsWith(set + "_", drawn.GetComponent<SpriteRenderer>().sprite.name);
            Assert.EndsWith(state, drawn.GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal(tile.Location, Place(drawn));
            if (rotations.ContainsKey(tile.Directions))
            {
                Assert.Equal(rotations[tile.Directions], drawn.transform.angle);
            }
        }
        Assert.Equal(Start, Place(Find("Start")));
        Assert.Equal(Locate(game, TileType.Finish), Place(Find("Finish")));
        Assert.Equal(Locate(game, TileType.Treasure), Place(Find("Chest")));
        // The coin objects must come in the same order as Tiles walks the board, column by column.
        Assert.Equal(Tiles(game).Where(t => t.Type == TileType.Coin).Select(t => t.Location), Engine.Scene.Where(o => o.name == "Coin").Select(Place));
        Assert.Equal(Start, Place(Find("Player")));
        Assert.Equal("char_front", Find("Player").GetComponent<SpriteRenderer>().sprite.name);
        Assert.NotNull(Drawn("New Maze"));
        Assert.Contains(Engine.Drawn, d => d.kind == "label" && d.text.StartsWith("initializing Test"));
    }

    [Fact]
    public void MouseDragMarksTheWayUntilAWall()
    {
        OpenLevel("1");
        Vector2 last = MarkFirstStep("drag");
        // A wall is chosen only where a tile lies behind it, so the drag ends on the board.
        Direction wall = Sides.First(d => !game.GetTile(last.X, last.Y).Directions.HasFlag(d) && Tiles(game).Any(t => t.Location.Equals(Step(last, d))));
        Vector2 behind = Step(last, wall);
        Do("drag " + At(last) + " " + At(behind));
        Assert.Equal(TileFlag.None, game.GetTile(behind.X, behind.Y).Flag);
        Assert.EndsWith("floor", TileObject(behind).GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void PlayerWalksTheWayCollectsAndUnlocksTheNextLevelAtTheFinish()
    {
        OpenLevel("1");
        Vector2 chest = Locate(game, TileType.Treasure);
        Mark("drag", Start, Way(game, Start, chest));
        Mark("drag", chest, Way(game, chest, Locate(game, TileType.Finish)));
        // Waits one frame at a time, at most 2000, until the chest tile stops being Treasure; then
        // its object is gone, and 2000 more frames bring the menu back.
        for (int frame = 0; frame < 2000 && game.GetTile(chest.X, chest.Y).Type == TileType.Treasure; frame++)
        {
            Do("wait 1");
        }
        Assert.Null(Find("Chest"));
        Do("wait 2000");
        Assert.NotNull(Find("Menu"));
        Click("Normal Mode 0");
        Click("Select Level");
        Assert.NotNull(Drawn("2"));
    }

    [Fact]
    public void NewMazeDrawsANewMaze()
    {
        OpenLevel("1");
        string maze = Maze();
        Click("New Maze");
        Assert.NotEqual(maze, Maze());
        Assert.All(Tiles(game), t => Assert.NotNull(TileObject(t.Location)));
        // Exactly 60 objects sit at z 50 after redrawing, as many as level 1's 10x6 tiles.
        Assert.Equal(60, Engine.Scene.Count(o => o.transform.position.z == 50));
        Assert.NotNull(Find("Player"));
        MarkFirstStep("drag");
    }

    [Fact]
    public void TouchMarksTheWayZoomsAndPans()
    {
        OpenLevel("1");
        MarkFirstStep("swipe");
        Camera camera = Camera.main;
        // A pinch of 1000 leaves the camera at size 3 and one of -150 at size 20; a 100-pixel pan
        // then moves it 5 units the other way.
        Do("pinch 1000");
        Assert.Equal(3, camera.orthographicSize);
        Do("pinch -150");
        Assert.Equal(20, camera.orthographicSize);
        float x = camera.transform.position.x;
        Do("pan 100 0");
        Assert.Equal(x - 5, camera.transform.position.x, 3);
    }

    [Fact]
    public void TouchMenuButtonsLoadTheMazeOnlyFromTest()
    {
        Do("tap 200 250");
        Do("tap 200 350");
        List<Button> buttons = Engine.Scene.Select(o => o.GetComponent<Button>()).Where(b => b != null).ToList();
        // With touches turned off on every Button the tap at 150 loads nothing; turned back on,
        // the same tap opens the maze.
        buttons.ForEach(b => b.disableTouches = true);
        Do("tap 200 150");
        Assert.Null(Find("Maze"));

        buttons.ForEach(b => b.disableTouches = false);
        Do("tap 200 150");
        Assert.NotNull(Find("Maze"));

        // Restarting the program opens the menu again, where clicking Test also opens the maze.
        Program.Start();
        Click("Test");
        Assert.NotNull(Find("Maze"));
    }
}
