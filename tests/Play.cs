using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Core;
using Host;
using UnityEngine;
using Xunit;
using Vector2 = Core.Vector2;

// The Game and the stand-in's scene are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program as its host does, for a test that drives it with the host's commands, and
/// leaves no settings.bin behind.
/// </summary>
public abstract class Play : IDisposable
{
    public static readonly Direction[] Sides = { Direction.Left, Direction.Right, Direction.Up, Direction.Down };
    protected readonly Game game = Game.GetInstance();

    protected Play()
    {
        File.Delete("settings.bin");
        Engine.QuitRequested = false;
        Screen.width = 1920;
        Screen.height = 1080;
        // The menu opens on Main, as it does when the program starts.
        typeof(MenuMain).GetField("mainMenuName", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "Main");
        Program.Start();
    }

    public void Dispose()
    {
        File.Delete("settings.bin");
    }

    protected static bool Do(string command)
    {
        return Program.Execute(command);
    }

    protected static Drawing Drawn(string text)
    {
        return Engine.Drawn.FirstOrDefault(d => d.text == text);
    }

    protected static void Click(string text)
    {
        Rect r = Drawn(text).rect;
        Do("click " + (r.x + r.width / 2) + " " + (r.y + r.height / 2));
    }

    protected static GameObject Find(string name)
    {
        return Engine.Scene.FirstOrDefault(o => o.name == name);
    }

    /// <summary>The object drawn for the game's tile at location.</summary>
    protected GameObject TileObject(Vector2 location)
    {
        Tile tile = game.GetTile(location.X, location.Y);
        return Find(tile.Directions + " " + location.X + " " + location.Y + " " + location);
    }

    /// <summary>A tile's centre in screen pixels from the top-left, as the host's commands take it.</summary>
    protected static string At(Vector2 location)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(location.X, location.Y));
        return p.x + " " + (Screen.height - p.y);
    }

    protected void OpenLevel(string id)
    {
        Click("Normal Mode 0");
        Click("Select Level");
        Click(id);
    }

    /// <summary>Marks the way with one drag or swipe for each straight run of it; returns its end.</summary>
    protected static Vector2 Mark(string gesture, Vector2 from, List<Direction> way)
    {
        for (int i = 0; i < way.Count; )
        {
            Vector2 to = from;
            for (Direction side = way[i]; i < way.Count && way[i] == side; i++)
            {
                to = Step(to, side);
            }
            Do(gesture + " " + At(from) + " " + At(to));
            from = to;
        }
        return from;
    }

    public static Vector2 Step(Vector2 from, Direction side)
    {
        return new Vector2(from.X + (side == Direction.Right ? 1 : side == Direction.Left ? -1 : 0),
            from.Y + (side == Direction.Up ? 1 : side == Direction.Down ? -1 : 0));
    }

    public static IEnumerable<Tile> Tiles(Game game)
    {
        return Enumerable.Range(0, game.GetSize().X).SelectMany(x => Enumerable.Range(0, game.GetSize().Y).Select(y => game.GetTile(x, y)));
    }

    public static Vector2 Locate(Game game, TileType type)
    {
        return Tiles(game).First(t => t.Type == type).Location;
    }

    /// <summary>The sides to step through along the maze's open sides from one tile to another.</summary>
    public static List<Direction> Way(Game game, Vector2 from, Vector2 to)
    {
        Dictionary<Vector2, List<Direction>> ways = new Dictionary<Vector2, List<Direction>> { { from, new List<Direction>() } };
        Queue<Vector2> queue = new Queue<Vector2>(ways.Keys);
        while (!ways.ContainsKey(to))
        {
            Vector2 here = queue.Dequeue();
            foreach (Direction side in Sides.Where(d => game.GetTile(here.X, here.Y).Directions.HasFlag(d) && !ways.ContainsKey(Step(here, d))))
            {
                ways[Step(here, side)] = ways[here].Concat(new[] { side }).ToList();
                queue.Enqueue(Step(here, side));
            }
        }
        return ways[to];
    }
}
