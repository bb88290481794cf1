/*
 * A single shared game, created on the first GetInstance call, holds the level list, the current
 * maze, the way the user marks and the player's position. LoadLevelOverviewFromString replaces the
 * level list and loads its first level, and LoadLevel and Generate build that level's maze and
 * reset the way and the player. Initialize only unlocks levels already in the list, so it must
 * come after the overview is loaded; a later overview load drops those unlocks. FlagNeighbour
 * extends the way from its end, and repeated MoveToNextWaypoint calls walk the player along it,
 * collecting treasure and, at the finish, unlocking the next level and saving settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Core
{
    /// <summary>
    /// The one shared game: the levels, the current level's maze, the way the user marks through it
    /// and the player who walks that way. Scripts learn of changes through the callbacks they register.
    /// </summary>
    public class Game
    {
        /// <summary>
        /// The carving walk and the breadth-first search both go through the sides in this order,
        /// and the random choice of a side indexes into it.
        /// </summary>
        private static readonly Direction[] Sides = { Direction.Left, Direction.Right, Direction.Up, Direction.Down };
        private static Game instance;

        /// <summary>
        /// Each Register call replaces the one callback held here, and a null callback is simply
        /// not called.
        /// </summary>
        private Action<object> logger;
        private Action<TileChangedInfo> tileChanged;
        private Action newMazeGenerated;
        private Action<Vector2, TreasureType> collectedTreasure;

        private List<Level> levels = new List<Level>();
        private Level level;
        /// <summary>
        /// Indexed [x, y] with x below the level's Width and y below its Height; each Generate
        /// replaces it with new tiles.
        /// </summary>
        private Tile[,] tiles;
        /// <summary>
        /// Holds the start tile first, then every tile FlagNeighbour adds. nextWaypoint is the
        /// index of the tile the player walks to and equals way.Count once the way is used up.
        /// </summary>
        private List<Tile> way;
        private int nextWaypoint;
        private Vector2f playerLocation;

        private string settingsPath;
        private GameMode mode;
        /// <summary>
        /// Distance per MoveToNextWaypoint call until Initialize sets another.
        /// </summary>
        private float step = 0.05f;

        public bool Running { get; private set; }
        public bool Finished { get; private set; }

        public static Game GetInstance()
        {
            if (instance == null)
            {
                instance = new Game();
            }
            return instance;
        }

        public void RegisterLogger(Action<object> logger)
        {
            this.logger = logger;
        }

        public void RegisterTileChangedCallback(Action<TileChangedInfo> callback)
        {
            tileChanged = callback;
        }

        public void RegisterNewMazeGeneratedCallback(Action callback)
        {
            newMazeGenerated = callback;
        }

        public void RegisterCollectedTreasureCallback(Action<Vector2, TreasureType> callback)
        {
            collectedTreasure = callback;
        }

        private void Log(object message)
        {
            if (logger != null)
            {
                logger(message);
            }
        }

        /// <summary>
        /// One level a line: id width height seed unlocked (1 or 0). The list is replaced and its
        /// first level loaded.
        /// </summary>
        public void LoadLevelOverviewFromString(string text)
        {
            // Spaces, tabs and '\r' split words, and blank lines are skipped. A line with fewer
            // than five words throws. For example, "3 10 6 42 1" gives level 3, 10 by 6, seed 42,
            // unlocked.
            levels = text.Split('\n').Select(line => line.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(words => words.Length > 0)
                .Select(words => new Level
                {
                    Id = int.Parse(words[0]),
                    Width = int.Parse(words[1]),
                    Height = int.Parse(words[2]),
                    Seed = int.Parse(words[3]),
                    Unlocked = words[4] == "1"
                }).ToList();
            Log(levels.Count + " levels read");
            // An overview with no level lines throws here, since levels[0] does not exist.
            LoadLevel(levels[0].Id);
        }

        public List<Level> GetAllLevels()
        {
            return levels;
        }

        /// <summary>
        /// Keeps the settings path, mode and step, and unlocks the levels whose ids the settings file
        /// holds.
        /// </summary>
        public void Initialize(string settingsPath, GameMode mode, float step)
        {
            this.settingsPath = settingsPath;
            this.mode = mode;
            this.step = step;
            if (File.Exists(settingsPath))
            {
                // The file holds an Int32 count followed by that many Int32 ids, the format
                // SaveSettings writes. Ids with no level in the list are ignored.
                using (BinaryReader reader = new BinaryReader(File.OpenRead(settingsPath)))
                {
                    int count = reader.ReadInt32();
                    List<int> ids = Enumerable.Range(0, count).Select(i => reader.ReadInt32()).ToList();
                    // Levels are only unlocked here, never locked.
                    foreach (Level unlocked in levels.Where(l => ids.Contains(l.Id)))
                    {
                        unlocked.Unlocked = true;
                    }
                }
                Log("settings read from " + settingsPath);
            }
        }

        private void SaveSettings()
        {
            // File.Create overwrites any earlier settings, so the file lists every unlocked level,
            // not only new ones.
            using (BinaryWriter writer = new BinaryWriter(File.Create(settingsPath)))
            {
                List<Level> unlocked = levels.Where(l => l.Unlocked).ToList();
                writer.Write(unlocked.Count);
                unlocked.ForEach(l => writer.Write(l.Id));
            }
            Log("settings saved to " + settingsPath);
        }

        public void LoadLevel(int id)
        {
            // First throws when no level has this id.
            level = levels.First(l => l.Id == id);
            Log("level " + id + " loaded");
            Generate(level.Seed);
        }

        /// <summary>
        /// Builds a perfect maze of the current level's size by a random depth-first walk, places the
        /// start at (0, 0), the finish on the tile farthest from it, one chest and three coins.
        /// </summary>
        public void Generate(int? seed)
        {
            // Without a seed, a fresh one is drawn and logged below, so the same maze can be built
            // again from that value.
            int value = seed.HasValue ? seed.Value : new Random().Next();
            Random random = new Random(value);
            tiles = new Tile[level.Width, level.Height];
            for (int x = 0; x < level.Width; x++)
            {
                for (int y = 0; y < level.Height; y++)
                {
                    tiles[x, y] = new Tile { Location = new Vector2(x, y) };
                }
            }

            // The stack is the current path of the walk. The top tile opens a wall to a random
            // unvisited neighbour, and a tile with none left is popped. Each tile is entered once,
            // so the passages form a tree: one way between any two tiles.
            HashSet<Tile> visited = new HashSet<Tile> { tiles[0, 0] };
            Stack<Tile> path = new Stack<Tile>(new[] { tiles[0, 0] });
            while (path.Count > 0)
            {
                Tile tile = path.Peek();
                Direction[] open = Sides.Where(d => Neighbour(tile, d) != null && !visited.Contains(Neighbour(tile, d))).ToArray();
                if (open.Length == 0)
                {
                    path.Pop();
                    continue;
                }
                Direction side = open[random.Next(open.Length)];
                Tile next = Neighbour(tile, side);
                // Both sides of a passage are opened, so a move back across it is always allowed.
                tile.Directions |= side;
                next.Directions |= Opposite(side);
                visited.Add(next);
                path.Push(next);
            }

            // The finish is the last tile that a breadth-first search from the start reaches.
            List<Tile> byDistance = new List<Tile> { tiles[0, 0] };
            // The list grows while it is read, so it works as a breadth-first queue. Except keeps
            // out tiles already listed, such as the parent. The last tile listed is one of those
            // farthest from the start.
            for (int i = 0; i < byDistance.Count; i++)
            {
                byDistance.AddRange(Sides.Where(d => byDistance[i].Directions.HasFlag(d)).Select(d => Neighbour(byDistance[i], d)).Except(byDistance).ToList());
            }
            tiles[0, 0].Type = TileType.Start;
            byDistance.Last().Type = TileType.Finish;
            // Floor leaves out start and finish. The seeded Random orders the tiles, so a seed
            // always gives the same treasure places. A maze with no floor tile throws at
            // treasures[0], and one with fewer than four floor tiles gets fewer coins.
            List<Tile> treasures = byDistance.Where(t => t.Type == TileType.Floor).OrderBy(t => random.Next()).Take(4).ToList();
            treasures[0].Type = TileType.Treasure;
            treasures.Skip(1).ToList().ForEach(t => t.Type = TileType.Coin);

            // The way restarts at the start tile, where the player stands, so the first target is
            // index 1.
            tiles[0, 0].Flag = TileFlag.Current;
            way = new List<Tile> { tiles[0, 0] };
            nextWaypoint = 1;
            playerLocation = new Vector2f(0, 0);
            Finished = false;
            Log("maze generated from seed " + value);
            if (newMazeGenerated != null)
            {
                newMazeGenerated();
            }
        }

        private Tile Neighbour(Tile tile, Direction side)
        {
            // Up adds 1 to y. From (0, 0), Left gives x = -1, so the result is null.
            int x = tile.Location.X + (side == Direction.Right ? 1 : side == Direction.Left ? -1 : 0);
            int y = tile.Location.Y + (side == Direction.Up ? 1 : side == Direction.Down ? -1 : 0);
            return x >= 0 && y >= 0 && x < level.Width && y < level.Height ? tiles[x, y] : null;
        }

        private static Direction Opposite(Direction side)
        {
            // The XOR clears the given side and sets the other of its pair. Left (1) ^ 3 gives
            // Right (2), and Up (4) ^ 12 gives Down (8).
            Direction axis = side == Direction.Left || side == Direction.Right ? Direction.Left | Direction.Right : Direction.Up | Direction.Down;
            return axis ^ side;
        }

        /// <summary>
        /// Only the flags change; the way and the player stay as they are.
        /// </summary>
        public void Start()
        {
            Running = true;
            Finished = false;
        }

        public Vector2 GetSize()
        {
            return new Vector2(level.Width, level.Height);
        }

        public Tile GetTile(int x, int y)
        {
            // No bounds check, so coordinates outside the maze throw.
            return tiles[x, y];
        }

        public Vector2f GetPlayerLocation()
        {
            return playerLocation;
        }

        /// <summary>
        /// Adds the neighbour of the way's last tile towards direction to the way, with flag, when
        /// that side is open; a wall changes nothing.
        /// </summary>
        public void FlagNeighbour(Direction direction, TileFlag flag)
        {
            // Generate must have run, since the way is built there. A tile can be added again, and
            // the player then walks back over it.
            Tile last = way[way.Count - 1];
            // The generator opens no side towards the grid's edge, so an open side always has a
            // neighbour.
            if (!last.Directions.HasFlag(direction))
            {
                Log("wall at " + last.Location + " towards " + direction);
                return;
            }
            Tile next = Neighbour(last, direction);
            next.Flag |= flag;
            way.Add(next);
            if (tileChanged != null)
            {
                tileChanged(new TileChangedInfo(next));
            }
        }

        /// <summary>
        /// Moves the player one step towards the next tile of the way and collects what it finds
        /// there. Once finished, the game stops running.
        /// </summary>
        public void MoveToNextWaypoint()
        {
            // Running turns false on the first call after the game finished, not on the call that
            // finished it.
            if (Finished)
            {
                Running = false;
                return;
            }
            // The way ran out before the finish, so the level is lost.
            if (nextWaypoint == way.Count)
            {
                Finished = true;
                Log("the way ends at " + way[way.Count - 1].Location + " before the finish: level " + level.Id + " lost");
                return;
            }
            Tile target = way[nextWaypoint];
            float dx = target.Location.X - playerLocation.X;
            float dy = target.Location.Y - playerLocation.Y;
            // Way tiles are neighbours, so only one axis differs. With step 0.05, going from (0,
            // 0) to (1, 0) takes about twenty calls, and then the snap below lands exactly on the
            // tile.
            if (Math.Abs(dx) + Math.Abs(dy) > step)
            {
                playerLocation = new Vector2f(playerLocation.X + Math.Sign(dx) * step, playerLocation.Y + Math.Sign(dy) * step);
                return;
            }
            // Setting the exact tile position stops rounding error from building up over many
            // steps.
            playerLocation = new Vector2f(target.Location.X, target.Location.Y);
            nextWaypoint++;
            if (target.Type == TileType.Treasure || target.Type == TileType.Coin)
            {
                TreasureType kind = target.Type == TileType.Treasure ? TreasureType.Chest : TreasureType.Coin;
                // The tile turns to Floor, so walking over it again collects nothing.
                target.Type = TileType.Floor;
                Log(kind + " collected at " + target.Location);
                if (collectedTreasure != null)
                {
                    collectedTreasure(target.Location, kind);
                }
            }
            else if (target.Type == TileType.Finish)
            {
                Finished = true;
                Log("finish reached: level " + level.Id + " won");
                // The next level in list order is unlocked, not the next id.
                int index = levels.IndexOf(level);
                if (index + 1 < levels.Count)
                {
                    levels[index + 1].Unlocked = true;
                }
                // settingsPath is only set by Initialize; without it the unlock is not saved.
                if (settingsPath != null)
                {
                    SaveSettings();
                }
            }
        }
    }
}
