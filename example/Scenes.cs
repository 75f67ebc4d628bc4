/*
 * Builds each scene's objects by hand. Make places an object at a pixel position, gives it a
 * uniform scale and can parent it. Components are then added and their public fields wired to each
 * other. Game wires the drawing grid and its corners, the HUD, the opponent bars, the match and
 * four player slots, and ends with the HUD and bars inactive. Objects from Engine.Prefab serve as
 * the templates that the scripts are handed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the objects that the scenes "Welcome" and "Game" hold, with the fields that the engine's
/// editor would set. Art and music are blank placeholders. Positions are screen pixels, which the
/// main camera's CameraFrustumSetter makes world units.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// size scales only x and y; z stays 1. A BoxCollider2D is a unit box scaled by localScale, so
    /// size is the collider's side in pixels.
    /// </summary>
    static GameObject Make(string name, float x = 0, float y = 0, float size = 1, GameObject parent = null)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0);
        go.transform.localScale = new Vector3(size, size, 1);
        // activeInHierarchy follows the parent, so children go inactive with it.
        if (parent != null) go.transform.parent = parent.transform;
        return go;
    }

    static GameObject MainCamera()
    {
        var camera = Make("Main Camera");
        // Camera.main finds the camera by this tag, and Program's Cell and Draw rely on it.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraFrustumSetter>();
        return camera;
    }

    /// <summary>
    /// The label is a child at the origin, so it is inactive whenever its parent is.
    /// </summary>
    static Text Label(string name, GameObject parent) => Make(name, parent: parent).AddComponent<Text>();

    static GameObject Effect(string name)
    {
        var effect = Engine.Prefab(name);
        effect.AddComponent<SpellEffectRepresentation>();
        effect.AddComponent<ParticleSystem>();
        return effect;
    }

    public static void Welcome()
    {
        MainCamera();
        var music = Make("Music");
        music.AddComponent<AudioSource>();
        var manager = music.AddComponent<MusicManager>();
        manager.introMusic = new AudioClip("intro");
        manager.gameMusic = new AudioClip("game");
        Make("Welcome").AddComponent<Welcome>();
        // Its collider is a 200-pixel square around (512, 384).
        var menu = Make("Menu", 512, 384, 200);
        menu.AddComponent<Menu>();
        menu.AddComponent<Animator>();
        menu.AddComponent<BoxCollider2D>();
        Make("NetworkDebugger").AddComponent<NetworkDebugger>();
    }

    public static void Game()
    {
        // The drawing area: 500 pixels square, 25 cells of 20 pixels a side.
        var camera = MainCamera();
        // The upper-left corner has the larger y because y grows upward.
        var upLeft = Make("UpLeftCorner", 262, 634);
        var downRight = Make("DownRightCorner", 762, 134);
        camera.AddComponent<Pattern>();
        var cell = Engine.Prefab("Cell");
        // Each cell carries two blank textures, a disabled renderer and a unit collider that ray
        // casts can hit.
        cell.AddComponent<BoxColliderDetect>().textures = new[] { new Texture2D(1, 1), new Texture2D(1, 1) };
        cell.AddComponent<MeshRenderer>().enabled = false;
        cell.AddComponent<BoxCollider2D>();
        var input = camera.AddComponent<PatternInput>();
        // PatternInput and the swipe visualizer get the same two corners, so strokes line up with
        // the grid.
        input.boxColliderPrefab = cell;
        input.upLeftCorner = upLeft;
        input.downRightCorner = downRight;
        var stroke = Engine.Prefab("Stroke");
        stroke.AddComponent<MeshFilter>();
        stroke.AddComponent<MeshRenderer>();
        var swipe = camera.AddComponent<SwipeVisualizerScript>();
        swipe.swipeVisualizer = stroke;
        swipe.swipeMaterial = new Material();
        swipe.upCorner = upLeft;
        swipe.downCorner = downRight;

        var lobby = Make("Lobby");
        Label("LobbyText", lobby);
        var hud = Make("HUD");
        var health = hud.AddComponent<HealthController>();
        health.health = Label("Health", hud);
        // Each label gets an Animator on its own object, and Show prints that Animator's
        // parameters.
        health.anim = health.health.gameObject.AddComponent<Animator>();
        var time = hud.AddComponent<TimeController>();
        time.time = Label("Cooldown", hud);
        time.anim = time.time.gameObject.AddComponent<Animator>();
        var gui = hud.AddComponent<GUIController>();
        gui.health = Label("GuiHealth", hud);
        gui.time = Label("GuiTime", hud);
        var bars = Make("OpponentHealthBars").AddComponent<OpponentHealthBars>();
        // Fields like opponent0 and blood0 are reached by name through Set because their names
        // carry an index.
        for (int i = 0; i < 3; i++)
        {
            var opponent = Make("Opponent" + i, parent: bars.gameObject);
            Set(bars, "opponent" + i, opponent);
            // Each opponent object parents its two images and its name label.
            Set(bars, "blood" + i, Make("Blood" + i, parent: opponent).AddComponent<Image>());
            Set(bars, "bonusBlood" + i, Make("BonusBlood" + i, parent: opponent).AddComponent<Image>());
            Set(bars, "name" + i, Label("Name" + i, opponent));
        }

        var player = Engine.Prefab("Player");
        player.AddComponent<PlayerData>();
        var network = Make("Network");
        network.AddComponent<Match>().playerPrefab = player;
        var game = network.AddComponent<Game>();
        // These are the objects that only the running game shows.
        game.m_GameOnlyGOs = new[] { hud, bars.gameObject };
        game.waitingInLobbyObject = lobby;

        // The local player's slot below the drawing area, the opponents' left, above and right of it.
        float[] xs = { 512, 130, 512, 894 }, ys = { 60, 384, 710, 384 };
        var drawer = Make("Drawer").AddComponent<PlayerSpellCasterDrawer>();
        for (int i = 0; i < 4; i++)
        {
            // Size 100 makes each slot's collider a 100-pixel square. Slot 0 sits below the
            // drawing area.
            var slot = Make("Slot" + i, xs[i], ys[i], 100);
            var repr = slot.AddComponent<LocalPlayerRepr>();
            repr.localID = i;
            slot.AddComponent<Animator>();
            slot.AddComponent<BoxCollider2D>();
            drawer.playerSlots.Add(repr);
        }
        // Slot 0, with localID 0, is this player's own.
        drawer.myRepr = drawer.playerSlots[0];
        drawer.directDamageSpellEffect = Effect("DirectDamageEffect");
        drawer.globalDamageSpellEffect = Effect("GlobalDamageEffect");
        drawer.healingCastSpellEffect = Effect("HealingCastEffect");
        drawer.healingPlayerEffect = Effect("HealingPlayerEffect");

        var splat = Make("Splat");
        splat.AddComponent<MeshRenderer>();
        splat.AddComponent<TestSplat>();

        // Both start inactive, and with them every child made under them.
        hud.SetActive(false);
        bars.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only public instance fields are found; any other name makes GetField return null and the
    /// call throw NullReferenceException.
    /// </summary>
    static void Set(object target, string field, object value) => target.GetType().GetField(field).SetValue(target, value);
}
