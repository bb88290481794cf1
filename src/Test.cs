/*
 * Builds and maintains a sprite scene for the maze held by the Core Game singleton, and turns
 * left-button mouse drags into step commands for it. Start prepares the camera, sprite tables and
 * tile container, then registers callbacks on the game and builds the tile objects before starting
 * the game and placing the player. Game callbacks then repaint one tile, rebuild everything
 * through Reset, or remove a collected treasure marker. Update sends one-cell drag steps to
 * FlagNeighbour and moves the player sprite along waypoints. OnDestroy unregisters every callback
 * by passing null.
 */
using UnityEngine;
using Core;
using System;
using System.Linq;
using System.Collections.Generic;
using Vector2 = UnityEngine.Vector2;

public class Test : MonoBehaviour
{

    /// <summary>
    /// Container for all tile objects, created once in Initialize; Reset destroys its children but
    /// keeps it, so later mazes reuse it.
    /// </summary>
    private GameObject parent;
    private Game game;
    /// <summary>
    /// Indexed [x, y] by tile location and sized Width by Height, so game.GetSize() must not exceed
    /// those fields when ArrangeGameObjects fills it.
    /// </summary>
    private GameObject[,] tiles = null;
    /// <summary>
    /// Seconds added in Update until it reaches 10; only Reset sets it back to 0.
    /// </summary>
    private float timer;

    public float speed;
    /// <summary>
    /// Chest and coin marker objects; CollectedTreasure finds them by position.
    /// </summary>
    private List<GameObject> treasures;
    private GameObject finish;
    private GameObject start;
    private GameObject player;
    private string log = "";
    /// <summary>
    /// World position, rounded to a whole cell, where the current drag step began.
    /// </summary>
    private Vector2 startPosition;
    private bool dragMouse = false;

    public int Height;
    public int Width;
    public int Seed;
    public GameMode Mode;
    public MazeType Type;
    public bool MouseInput;
    private float pixelsToUnit;
    private float scale;

    /// <summary>
    /// The four sprite tables share keys set by LoadTileSprites: 1 deadend, 2 2side, 3 2corner, 4
    /// 4corner, 5 corner, 0 anything else.
    /// </summary>
    private Dictionary<int, Sprite> floorSprites;
    private Dictionary<int, Sprite> currentSprites;
    private Dictionary<int, Sprite> markedSprites;
    private Dictionary<int, Sprite> walkedSprites;

    private int waypoint;
    private Action<Sprite> test;

    // Use this for initialization
    void Start()
    {
        // Must come first: the callbacks and ArrangeGameObjects use scale, parent, tiles and the
        // sprite tables set here.
        Initialize();
        game = Game.GetInstance();
        game.RegisterLogger(Log);
        game.RegisterTileChangedCallback(UpdateChangedTile);
        game.RegisterNewMazeGeneratedCallback(DisplayNewMaze);
        game.RegisterCollectedTreasureCallback(CollectedTreasure);
        // Tiles are built before game.Start, and the player after it, because ArrangePlayer reads
        // the player location from the game.
        ArrangeGameObjects();
        game.Start();
        Debug.Log("Game running: " + game.Running);
        ArrangePlayer();
    }

    private void CollectedTreasure(Core.Vector2 location, TreasureType type)
    {
        // Exact float comparison works because markers sit at the integer coordinates (i, j) used
        // in ArrangeGameObjects.
        GameObject toRemove = treasures.FirstOrDefault(t => t.transform.position.x == location.X && t.transform.position.y == location.Y);
        treasures.Remove(toRemove);
        Destroy(toRemove);
    }

    private void Log(object message)
    {
        log += message + "\n";
        Debug.Log(message);
    }

    private void OnDestroy()
    {
        // Scene objects go first; then null callbacks stop the game instance from calling methods
        // of this destroyed component.
        Reset();
        game.RegisterLogger(null);
        game.RegisterCollectedTreasureCallback(null);
        game.RegisterNewMazeGeneratedCallback(null);
        game.RegisterTileChangedCallback(null);
    }

    private void Initialize()
    {
        Log("initializing Test");
        // Integer division centres the camera on a whole cell, e.g. Width 15 gives x = 7.
        Camera.main.transform.position = new Vector3(Width / 2, Height / 2);
        MouseInput = SystemInfo.deviceType == DeviceType.Desktop;
        treasures = new List<GameObject>();
        tiles = new GameObject[Width, Height];
        LoadTileSprites();
        // First throws if the Tiles folder yielded no floor sprite, so at least one group must
        // load.
        Sprite s = floorSprites.First().Value;
        // Worked example: a 64-pixel sprite 0.64 units wide gives pixelsToUnit 100 and scale
        // 1.5625, so each scaled sprite spans one world unit; pixelsToUnit becomes 156.25, and a
        // 1000-pixel screen gets orthographic size 3.2.
        pixelsToUnit = s.rect.width / s.bounds.size.x;
        scale = pixelsToUnit / s.rect.width;
        pixelsToUnit *= scale;
        float orthographicSize = Screen.height * 0.5f * (1.0f / pixelsToUnit);
        Camera.main.orthographicSize = orthographicSize;
        parent = new GameObject();
        parent.name = "Tiles";
    }


    private void DisplayNewMaze()
    {
        // Reset must run first, or the new objects would be mixed with the old ones and the stored
        // start, finish and player references would be lost.
        Reset();
        ArrangeGameObjects();
        ArrangePlayer();
    }

    private void ArrangePlayer()
    {
        player = new GameObject();
        // Depths 50 for tiles, 49.5 for markers and 49 for the player put the player nearest to
        // the camera at z 0.
        player.transform.position = new Vector3(game.GetPlayerLocation().X, game.GetPlayerLocation().Y, 49);
        player.transform.localScale = new Vector3(scale, scale, scale);
        player.name = "Player";
        SpriteRenderer renderer = player.AddComponent<SpriteRenderer>();
        renderer.sprite = Resources.Load<Sprite>("char_front");
    }

    private void ArrangeGameObjects()
    {
        for (int i = 0; i < game.GetSize().X; ++i)
        {
            for (int j = 0; j < game.GetSize().Y; ++j)
            {
                GameObject go = new GameObject();
                go.transform.position = new Vector3(i, j, 50);
                go.transform.localScale = new Vector3(scale, scale, scale);
                go.transform.parent = parent.transform;
                go.name = game.GetTile(i, j).Directions + " " + i + " " + j + " " + game.GetTile(i, j).Location;

                Direction dir = game.GetTile(i, j).Directions;
                // The base sprite is picked by shape and then rotated by this angle at the end of
                // the loop; markers are separate unparented objects and stay unrotated.
                int rotation = GetRotation(dir);
                Sprite sprite = GetSprite(dir, game.GetTile(i, j).Flag);

                SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
                if (sprite != null && renderer != null)
                {
                    renderer.sprite = sprite;
                }


                if (game.GetTile(i, j).Type == TileType.Start || game.GetTile(i, j).Type == TileType.Finish)
                {
                    GameObject part = new GameObject();
                    part.transform.position = new Vector3(i, j, 49.5f);
                    part.transform.localScale = new Vector3(scale, scale, scale);
                    renderer = part.AddComponent<SpriteRenderer>();
                    renderer.sprite = Resources.Load<Sprite>("start_finish");
                    part.name = game.GetTile(i, j).Type.ToString();
                    // The name comes from the TileType ToString, so any marker not named Start is
                    // taken as Finish; a second Start or Finish would replace the stored
                    // reference.
                    if (part.name == "Start")
                    {
                        start = part;
                    }
                    else
                    {
                        finish = part;

                    }
                }
                else if (game.GetTile(i, j).Type == TileType.Treasure)
                {
                    GameObject part = new GameObject();
                    part.transform.position = new Vector3(i, j, 49.5f);
                    part.transform.localScale = new Vector3(scale, scale, scale);
                    renderer = part.AddComponent<SpriteRenderer>();
                    renderer.sprite = Resources.Load<Sprite>("chest");
                    treasures.Add(part);
                    part.name = "Chest";
                }
                else if (game.GetTile(i, j).Type == TileType.Coin)
                {
                    GameObject part = new GameObject();
                    part.transform.position = new Vector3(i, j, 49.5f);
                    part.transform.localScale = new Vector3(scale, scale, scale);
                    renderer = part.AddComponent<SpriteRenderer>();
                    renderer.sprite = Resources.Load<Sprite>("characterUp");
                    treasures.Add(part);
                    part.name = "Coin";
                }

                go.transform.Rotate(Vector3.back, rotation);
                tiles[i, j] = go;
            }
        }
    }

    /// <summary>
    /// Only the sprite changes and the rotation set at build time stays; GetSprite may return null,
    /// which clears the renderer.
    /// </summary>
    private void UpdateChangedTile(TileChangedInfo tci)
    {
        SpriteRenderer renderer = tiles[tci.Location.X, tci.Location.Y].GetComponent<SpriteRenderer>();
        renderer.sprite = GetSprite(tci.Directions, tci.Flag);
    }

    /// <summary>
    /// Grows tiles to fit the location and copies old entries, e.g. a 10 by 10 array and a tile at
    /// (12, 3) give a 13 by 10 array.
    /// </summary>
    private void UpdateTile(Tile tile)
    {
        Debug.Log("Update tile");
        int x = tile.Location.X;
        int y = tile.Location.Y;
        // Check if tiles array needs to be resized
        if (tiles.GetUpperBound(0) < x || tiles.GetUpperBound(1) < y)
        {
            GameObject[,] newArray = new GameObject[Math.Max(x + 1, tiles.GetLength(0)), Math.Max(y + 1, tiles.GetLength(1))];
            for (int i = 0; i < tiles.GetLength(0); ++i)
            {
                for (int j = 0; j < tiles.GetLength(1); ++j)
                {
                    newArray[i, j] = tiles[i, j];
                }
            }
            tiles = newArray;
        }
        GameObject go = new GameObject();
        go.transform.position = new Vector3(x, y, 50);
        go.transform.localScale = new Vector3(scale, scale, scale);
        go.transform.parent = parent.transform;
        go.name = tile.Directions + " " + x + " " + y + " " + tile.Location;

        Direction dir = tile.Directions;
        int rotation = GetRotation(dir);
        Sprite sprite = GetSprite(dir, tile.Flag);

        SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
        if (sprite != null && renderer != null)
        {
            renderer.sprite = sprite;
        }
        go.transform.Rotate(Vector3.back, rotation);
        tiles[x, y] = go;
    }

    void Update()
    {
        // When the game stops running, the first scene is loaded again.
        if (game.Running)
        {
            if (!game.Finished)
            {
                if (MouseInput)
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        dragMouse = true;
                        startPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        // Adding 0.5 before the int cast rounds non-negative coordinates to the
                        // nearest cell, e.g. 3.6 gives 4 and 3.4 gives 3.
                        startPosition.x = (int)(startPosition.x + 0.5f);
                        startPosition.y = (int)(startPosition.y + 0.5f);
                    }
                    else if (Input.GetMouseButtonUp(0))
                    {
                        dragMouse = false;
                    }
                }
            }
            else
            {
                // A finished game ends any drag in progress, so no further steps are sent.
                if (dragMouse)
                {
                    dragMouse = false;
                }
            }
            if (dragMouse)
            {
                Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                pos.x = (int)(pos.x + 0.5f);
                pos.y = (int)(pos.y + 0.5f);
                // One step is sent however far the pointer moved, e.g. from cell 3 to cell 5 sends
                // a single Right, and startPosition is then reset to the pointer's cell. After a
                // horizontal step the vertical difference is zero, so one frame never sends both.
                if (Math.Abs(startPosition.x - pos.x) >= 1.0f)
                {
                    int dis = (int)(pos.x - startPosition.x);
                    Direction dir = dis >= 0 ? Direction.Right : Direction.Left;
                    game.FlagNeighbour(dir, TileFlag.Current);
                    startPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    startPosition.x = (int)(startPosition.x + 0.5f);
                    startPosition.y = (int)(startPosition.y + 0.5f);
                }
                if (Math.Abs(startPosition.y - pos.y) >= 1.0f)
                {
                    int dis = (int)(pos.y - startPosition.y);
                    Direction dir = dis >= 0 ? Direction.Up : Direction.Down;
                    game.FlagNeighbour(dir, TileFlag.Current);
                    startPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    startPosition.x = (int)(startPosition.x + 0.5f);
                    startPosition.y = (int)(startPosition.y + 0.5f);
                }
            }
            // The timer only rises until it reaches 10 and is reset only in Reset. After the first
            // 10 seconds, and whenever the game is finished, the player moves one step towards the
            // next waypoint every frame.
            if (timer >= 10 || game.Finished)
            {
                game.MoveToNextWaypoint();
                // The sprite copies the game's float position after every step.
                Vector2f pos = game.GetPlayerLocation();
                player.transform.position = new Vector3(pos.X, pos.Y, 49);
            }
            else
            {
                timer += Time.deltaTime;
            }
        }
        else
        {
            Application.LoadLevel(0);
        }

    }

    /// <summary>
    /// The button only asks the game to generate; the scene is rebuilt when the game calls
    /// DisplayNewMaze.
    /// </summary>
    void OnGUI()
    {
        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height), new GUIContent());
        if (GUILayout.Button("New Maze"))
        {
            game.Generate(null);
        }
        GUILayout.Label(log);
        GUILayout.EndArea();
    }

    /// <summary>
    /// Destroys every tile, marker and the player and zeroes the timer, but keeps the parent
    /// container and the log.
    /// </summary>
    private void Reset()
    {
        foreach (GameObject tile in tiles)
        {
            Destroy(tile);
        }
        tiles = new GameObject[Width, Height];
        foreach (GameObject part in treasures)
        {
            Destroy(part);
        }

        treasures = new List<GameObject>();
        Destroy(player);
        Destroy(start);
        Destroy(finish);
        timer = 0;
    }

    /// <summary>
    /// The key is the value of direction.Count(), except that a two-direction set that Opposites()
    /// rejects maps to key 5. Current must match exactly, while any flag set that includes Question
    /// uses the marked table. A missing key is logged and yields null, which ArrangeGameObjects
    /// skips.
    /// </summary>
    private Sprite GetSprite(Direction direction, TileFlag flag)
    {
        int count = direction.Count();
        if (count == 2 && !direction.Opposites())
        {
            count = 5;
        }
        Dictionary<int, Sprite> used;
        if (flag == TileFlag.Current)
        {
            used = currentSprites;
        }
        else if (flag.HasFlag(TileFlag.Question))
        {
            used = markedSprites;
        }
        else
        {
            used = floorSprites;
        }
        Sprite result = null;
        try
        {
            result = used[count];
        }
        catch (Exception)
        {
            Debug.Log(count);
        }
        return result;
    }

    /// <summary>
    /// Three-direction tests come before pairs and pairs before singles, because HasFlag on a
    /// larger set would also satisfy the shorter tests. Example: Left, Up and Down fail the first
    /// test (no Right) and get 180; Down alone and an empty set fall through to 0.
    /// </summary>
    private int GetRotation(Direction direction)
    {
        int result = 0;
        if (direction.HasFlag(Direction.Left) && direction.HasFlag(Direction.Right) && direction.HasFlag(Direction.Up))
        {
            result = -90;
        }
        else if (direction.HasFlag(Direction.Left) && direction.HasFlag(Direction.Down) && direction.HasFlag(Direction.Up))
        {
            result = 180;
        }
        else if (direction.HasFlag(Direction.Left) && direction.HasFlag(Direction.Right) && direction.HasFlag(Direction.Down))
        {
            result = 90;
        }
        else if (direction.HasFlag(Direction.Left) && direction.HasFlag(Direction.Right))
        {
            result = 90;
        }
        else if (direction.HasFlag(Direction.Left) && direction.HasFlag(Direction.Down))
        {
            result = 90;
        }
        else if (direction.HasFlag(Direction.Left) && direction.HasFlag(Direction.Up))
        {
            result = 180;
        }
        else if (direction.HasFlag(Direction.Right) && direction.HasFlag(Direction.Down))
        {
            result = 0;
        }
        else if (direction.HasFlag(Direction.Right) && direction.HasFlag(Direction.Up))
        {
            result = -90;
        }
        else if (direction.HasFlag(Direction.Left))
        {
            result = 90;
        }
        else if (direction.HasFlag(Direction.Right))
        {
            result = -90;
        }
        else if (direction.HasFlag(Direction.Up))
        {
            result = 180;
        }

        return result;
    }

    /// <summary>
    /// Loads every sprite under Resources/Tiles in groups of four: marked, current, walked, floor.
    /// The group's first sprite name sets the key. 4corner and 2corner are tested before corner
    /// because corner is contained in both. Leftover sprites beyond a multiple of four are ignored,
    /// e.g. 22 give 5 groups, and two groups with the same key make Add throw.
    /// </summary>
    private void LoadTileSprites()
    {
        floorSprites = new Dictionary<int, Sprite>();
        currentSprites = new Dictionary<int, Sprite>();
        markedSprites = new Dictionary<int, Sprite>();
        walkedSprites = new Dictionary<int, Sprite>();
        // This local shadows the tiles field and holds only sprites.
        Sprite[] tiles = Resources.LoadAll<Sprite>("Tiles");
        int tilesPerSet = 4;
        for (int i = 0; i < tiles.Length / tilesPerSet; ++i)
        {
            int index;

            if (tiles[i * tilesPerSet].name.Contains("deadend"))
            {
                index = 1;
            }
            else if (tiles[i * tilesPerSet].name.Contains("2side"))
            {
                index = 2;
            }
            else if (tiles[i * tilesPerSet].name.Contains("2corner"))
            {
                index = 3;
            }
            else if (tiles[i * tilesPerSet].name.Contains("4corner"))
            {
                index = 4;
            }
            else if (tiles[i * tilesPerSet].name.Contains("corner"))
            {
                index = 5;
            }
            else
            {
                index = 0;
            }
            markedSprites.Add(index, tiles[i * tilesPerSet + 0]);
            currentSprites.Add(index, tiles[i * tilesPerSet + 1]);
            walkedSprites.Add(index, tiles[i * tilesPerSet + 2]);
            floorSprites.Add(index, tiles[i * tilesPerSet + 3]);
        }
    }
}
