/*
 * Builds one shared tile texture from the block prototypes, once per run, and exposes it after an
 * asynchronous compose finishes. Initialize first makes sure a persistent host object exists,
 * because the composing coroutine needs a MonoBehaviour to run on. It then creates the tile set,
 * subscribes to its Created event and starts the coroutine. Tiles stays null until OnCreated
 * stores the finished texture, so callers must allow for that gap.
 */
using GeoEngine;
using UnityEngine;

public static class TexturePacker
{
    private static bool _isStarted = false;

    private static GeoEngine.TileSet _mainTileSet;

    public static GeoEngine.TileSet MainTileSet { get { return _mainTileSet; } }

    public static Texture Tiles { get; private set; }

    private const int TILE_SIZE = 256;
    private const int TILE_MARGIN = 40;

    public static void Initialize()
    {
        if(_isStarted == false)
        {
            InitInteraction();

            _mainTileSet = new TileSet("MainTileSet", TILE_SIZE, TILE_MARGIN);
            // The handler is attached before the coroutine starts, because a started coroutine
            // runs up to its first yield at once and could raise the event before a later
            // subscription.
            _mainTileSet.Created += OnCreated;

            Interaction.StartCoroutine(_mainTileSet.ComposeTexture(Prototypes.Blocks));

            _isStarted = true;
        }
    }

    private static void OnCreated(Texture tiles)
    {
        Tiles = tiles;
    }

    public static TexturePackerInteraction Interaction;

    public static void InitInteraction()
    {
        if (Interaction == null)
        {
            var name = "TexturePackerInteraction";
            // An object with this name that already exists, for example one kept from an earlier
            // scene, is reused instead of adding a second host.
            if (GameObject.Find(name) == null)
            {
                var Container = new GameObject(name);
                Interaction = Container.AddComponent<TexturePackerInteraction>();
                GameObject.DontDestroyOnLoad(Container);
            }
            else
                Interaction = GameObject.Find(name).GetComponent<TexturePackerInteraction>();
        }
    }
}
