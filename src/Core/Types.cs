using System;

namespace Core
{
    /// <summary>Marks on a tile: Current for a tile on the way the user draws.</summary>
    [Flags]
    public enum TileFlag
    {
        None = 0,
        Current = 1,
        Question = 2
    }

    /// <summary>What stands on a tile.</summary>
    public enum TileType
    {
        Floor,
        Start,
        Finish,
        Treasure,
        Coin
    }

    /// <summary>What the player collects.</summary>
    public enum TreasureType
    {
        Chest,
        Coin
    }

    /// <summary>How a game is played.</summary>
    public enum GameMode
    {
        Normal
    }

    /// <summary>How a maze is built: every tile is reached from every other by exactly one way.</summary>
    public enum MazeType
    {
        Perfect
    }

    /// <summary>A tile's place in the maze.</summary>
    public struct Vector2
    {
        public int X;
        public int Y;

        public Vector2(int x, int y)
        {
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ")";
        }
    }

    /// <summary>The player's place, between tiles while it walks.</summary>
    public struct Vector2f
    {
        public float X;
        public float Y;

        public Vector2f(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>One tile of the maze: its open sides, its marks and what stands on it.</summary>
    public class Tile
    {
        public Vector2 Location { get; set; }
        public Direction Directions { get; set; }
        public TileFlag Flag { get; set; }
        public TileType Type { get; set; }
    }

    /// <summary>What the tile-changed callback is told of a tile.</summary>
    public class TileChangedInfo
    {
        public Vector2 Location { get; private set; }
        public Direction Directions { get; private set; }
        public TileFlag Flag { get; private set; }

        public TileChangedInfo(Tile tile)
        {
            Location = tile.Location;
            Directions = tile.Directions;
            Flag = tile.Flag;
        }
    }

    /// <summary>A level of levelOverview.txt: the size and seed of its maze, and whether it may be played.</summary>
    public class Level
    {
        public int Id { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Seed { get; set; }
        public bool Unlocked { get; set; }
    }
}
