// Plays the part that Unity plays for the game: it builds the frontend and level scenes in code from
// the game's own classes (art is blank placeholders: meshes, materials and clips are empty named
// objects), feeds gamepad input typed on the console, runs the frames and prints what a screen and
// speakers would show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TrafficSimulation;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Host
{
    public static void Main(string[] args)
    {
        var host = new Host(args.Length > 0 ? int.Parse(args[0]) : null);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            host.Run(line);
        }
    }

    public string Scene { get; private set; }
    public List<PlayerInput> Players { get; } = new List<PlayerInput>();

    /// <summary>
    /// Starts a new world on the frontend; a seed makes the run repeat.
    /// </summary>
    public Host(int? seed)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        if (seed.HasValue)
        {
            UnityEngine.Random.InitState(seed.Value);
        }
        SceneManager.AddScene("Frontend", BuildFrontend);
        SceneManager.AddScene("Level1", () => BuildLevel("Level1"));
        SceneManager.AddScene("Level2", () => BuildLevel("Level2"));
        Engine.Reset(BuildFrontend);
        // The first frame starts the scene before any input arrives.
        Engine.RunFrame();
    }

    /// <summary>
    /// join NAME, press P ACTION, hold P ACTION X [Y], wait SECONDS, show.
    /// </summary>
    public void Run(params string[] lines)
    {
        foreach (var line in lines)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (words.Length == 0 ? "" : words[0])
                {
                    case "":
                        break;
                    case "join" when words.Length == 2:
                        var player = Object.FindObjectOfType<PlayerInputManager>()?.JoinPlayer(pairWithDevice: new InputDevice(words[1]));
                        if (player != null)
                        {
                            Players.Add(player);
                        }
                        break;
                    case "press" when words.Length == 3:
                        Action(words[1], words[2]).Press();
                        break;
                    case "hold" when words.Length is 4 or 5:
                        var x = float.Parse(words[3]);
                        Action(words[1], words[2]).Hold(words[2] == "Throttle" ? x : new Vector2(x, words.Length == 5 ? float.Parse(words[4]) : 0));
                        break;
                    case "wait" when words.Length == 2:
                        for (var frames = Math.Round(float.Parse(words[1]) / Time.fixedDeltaTime); frames > 0; --frames)
                        {
                            Engine.RunFrame();
                        }
                        break;
                    case "show" when words.Length == 1:
                        Show();
                        break;
                    default:
                        throw new FormatException("unknown command");
                }
            }
            catch (Exception e) when (e is FormatException or ArgumentException or KeyNotFoundException)
            {
                Console.WriteLine($"error: cannot read \"{line}\": {e.Message}");
            }
        }
    }

    private InputAction Action(string player, string action)
    {
        var index = int.Parse(player) - 1;
        if (index < 0 || index >= Players.Count)
        {
            throw new ArgumentException($"no player {player}");
        }
        return Players[index].currentActionMap[action];
    }

    private void Show()
    {
        Console.WriteLine($"scene {Scene}");
        foreach (var t in Object.FindObjectsOfType<Transform>())
        {
            var line = new StringBuilder($"{t.name} at {t.position} facing {t.forward}");
            if (t.GetComponent<Text>() is Text text)
                line.Append($" text \"{text.text.Replace("\n", " | ")}\"");
            if (t.GetComponent<Light>() is Light light)
                line.Append($" light {light.color}");
            if (t.GetComponent<Camera>() is Camera camera)
                line.Append($" field of view {camera.fieldOfView:F1}");
            if (t.GetComponent<MeshFilter>() is MeshFilter filter)
                line.Append($" mesh {filter.sharedMesh}");
            if (t.GetComponent<Renderer>() is Renderer renderer && renderer.sharedMaterial)
                line.Append($" material {renderer.sharedMaterial} tint {renderer.sharedMaterial.GetColor("_TintColour")}");
            if (t.GetComponent<AudioSource>() is AudioSource source && source.isPlaying)
                line.Append($" playing {source.clip} pitch {source.pitch:F2}");
            Console.WriteLine(line);
        }
    }

    private void BuildFrontend()
    {
        Scene = "Frontend";
        Add<GameStateController>(new GameObject("Game"), ("_requiredCars", 3), ("LevelNames", new[] { "Level1", "Level2" }),
            ("LevelBGM", Clip("Level Music")));

        var player = Prefab("Player");
        Add<PlayerInput>(player, ("actionNames", new[] { "Steer", "Throttle", "Use", "Horn", "Apparatus", "Start" }));
        Add<PlayerController>(player);

        var frontend = new GameObject("Frontend UI");
        Add<FrontendUI>(frontend, ("m_TextField", Add<Text>(frontend, ("text", "Press Any Button To Join"))),
            ("m_FrontendBGM", Clip("Frontend Music")));
        Add<PlayerInputManager>(frontend, ("playerPrefab", player));

        Add<CharacterSelectionSpawn>(new GameObject("Character Selection"),
            ("m_PlayerPrefabs", Asset<PrefabCollection>(("m_Prefabs", new List<GameObject> { Prefab("Character A"), Prefab("Character B") }))));
    }

    /// <summary>
    /// The lane runs along x at z = 0 with the lights at its middle; the works column stands beside it
    /// at x = -17: gravel stock, the truck's worker, the truck, a hazard tile, the roller and its worker.
    /// </summary>
    private void BuildLevel(string name)
    {
        Scene = name;
        Add<SoftFollowCamera>(Make("Camera", new Vector3(-17, 20, -1)), ("m_CameraOffset", new Vector3(0, 20, -12)));
        var win = Make("Win Message", Vector3.zero);
        var lose = Make("Lose Message", Vector3.zero);
        Add<Text>(win, ("text", "You win!")).gameObject.SetActive(false);
        Add<Text>(lose, ("text", "You lose!")).gameObject.SetActive(false);
        Add<GameUI>(new GameObject("Game UI"), ("_winMessage", win), ("_loseMessage", lose));

        var workers = Asset<PrefabCollection>(("m_Prefabs", new List<GameObject> { Worker("Worker A"), Worker("Worker B") }));
        Add<PawnSpawner>(Make("Pawn Spawner 1", new Vector3(-17, 0, 5.5f)), ("m_PawnPrefabs", workers));
        Add<PawnSpawner>(Make("Pawn Spawner 2", new Vector3(-17, 0, 16.5f), 180), ("m_PawnPrefabs", workers), ("m_Random", true));
        Add<PlayerSpawner>(new GameObject("Player Spawner"));

        var physics = Asset<VehiclePhysics>(("m_TurnAcceleration", 5f), ("m_MaxAngularVelocity", 90f), ("m_TurnBreaking", 5f),
            ("m_EngineAcceleration", 5f), ("m_MaxVelocity", 5f), ("m_EngineReverseAcceleration", 2.5f), ("m_MaxReverseVelocity", -3f),
            ("m_EngineBreaking", 5f), ("m_ApparatusPitchMin", -50f), ("m_ApparatusPitchMax", 0f), ("m_ApparatusPitchRate", 30f));
        var audio = Asset<VehicleAudio>(("m_EngineLoops", Clips("Engine 1", "Engine 2")), ("m_HornSounds", Clips("Horn 1", "Horn 2")),
            ("m_Enter", Clip("Door Open")), ("m_Exit", Clip("Door Close")), ("m_ApparatusRaise", Clip("Arm Raise")), ("m_ApparatusLower", Clip("Arm Lower")));
        var truck = Vehicle("Dump Truck", new Vector3(-17, 0, 8), physics, audio);
        Make("PITCH01", new Vector3(0, 1, -1), truck.transform);
        Add<GravelDumper>(truck, ("_minimumDumpingRange", 300f), ("_maxDumpingRange", 330f),
            ("_gravelDropWaypoint", Make("Drop Point", new Vector3(0, 0, -3), truck.transform).transform),
            ("_hasGravelIndicator", Make("Load Indicator", new Vector3(0, 2, 0), truck.transform)));
        Add<GravelFlattener>(Vehicle("Roller", new Vector3(-17, 0, 14), physics, audio));
        var stock = Make("Gravel Stock", new Vector3(-17, 0, 4));
        stock.tag = "GravelStock";
        Add<SphereCollider>(stock, ("isTrigger", true), ("radius", 1.5f));

        var intact = new Mesh { name = "Road" };
        var damaged = new Mesh { name = "Damaged Road" };
        GameObject Tile(string tileName, float x, float z)
        {
            var tile = Make(tileName, new Vector3(x, 0, z));
            Add<ModelSwapper>(tile, ("_filter", Add<MeshFilter>(tile, ("sharedMesh", intact))), ("_variations", new[] { intact, damaged }));
            return tile;
        }
        var laneTiles = Enumerable.Range(0, 9).Select(i => Tile("Lane Tile", i * 5 - 20, 0));
        var hazardTiles = new[] { Tile("Hazard Tile", -17, 9), Tile("Hazard Tile", -5, 9) };
        var map = Add<Map>(new GameObject("Map"), ("_tilesWhichCanHaveHazards", hazardTiles), ("_tiles", laneTiles.Concat(hazardTiles).ToArray()));

        var pothole = Prefab("Pothole");
        Add<Pothole>(pothole, ("_triggerZone", Add<SphereCollider>(pothole, ("isTrigger", true), ("radius", 2.5f))));
        var rockfall = Prefab("Rockfall");
        Add<HazardObstacle>(rockfall);
        var gravel = Prefab("Gravel Pile");
        gravel.tag = "Hazard";
        Add<GravelPile>(gravel);
        Add<SphereCollider>(gravel, ("isTrigger", true), ("radius", 1f));
        Add<HazardPopulator>(new GameObject("Hazards"), ("_map", map), ("_rockfallPrefab", rockfall), ("_potholePrefab", pothole), ("_gravelPrefab", gravel));

        var carAudio = Asset<VehicleAudio>(("m_EngineLoops", Clips("Car Engine 1", "Car Engine 2")));
        var paint = new Material { name = "Car Paint" };
        var pool = Add<CarPool>(new GameObject("Car Pool"), ("_prefabs", new[] { Car("Hatchback", carAudio, paint), Car("Van", carAudio, paint) }),
            ("_trafficSystem", Add<TrafficSystem>(new GameObject("Traffic System"))));
        var spawner = Make("Car Spawner", new Vector3(-20, 0, 0), 90);
        Add<CarSpawner>(spawner, ("_interval", 3f), ("_pool", pool), ("_carParent", Make("Traffic", Vector3.zero).transform));
        Add<SphereCollider>(spawner, ("isTrigger", true), ("radius", 3f));
        var despawner = Make("Car Despawner", new Vector3(20, 0, 0));
        Add<CarDespawner>(despawner, ("_pool", pool));
        Add<SphereCollider>(despawner, ("isTrigger", true), ("radius", 2f));

        var intersection = Add<Intersection>(Make("Intersection", Vector3.zero), ("switchSeconds", 8f));
        foreach (var group in new[] { 1, 2 })
        {
            var trafficLight = Make($"Traffic Light {group}", new Vector3(2 * group - 3, 0, 6 * group - 9));
            Add<Light>(Make("Lamp", new Vector3(0, 3, 0), trafficLight.transform));
            Add<RedLightStatus>(trafficLight, ("lightGroupId", group), ("intersection", intersection));
        }
    }

    private static GameObject Worker(string name)
    {
        var worker = Prefab(name);
        Add<WalkingPawn>(worker);
        Add<SphereCollider>(worker, ("radius", 0.5f));
        return worker;
    }

    // Faces -z, toward the lane, with the front wheels steering.
    private static GameObject Vehicle(string name, Vector3 position, VehiclePhysics physics, VehicleAudio audio)
    {
        var vehicle = Make(name, position, 180);
        Add<VehiclePawn>(vehicle, ("m_PhysicsSettings", physics), ("m_AudioSettings", audio), ("m_ExitLocation", new Vector3(2.5f, 0, 0)),
            ("m_EngineAudioSource", Add<AudioSource>(Make("Engine", Vector3.zero, vehicle.transform))),
            ("m_SFXAudioSource", Add<AudioSource>(Make("SFX", Vector3.zero, vehicle.transform))));
        Add<SphereCollider>(vehicle, ("radius", 1.5f));
        foreach (var (wheel, z) in new[] { ("WHEELP_FS", 1.5f), ("WHEELP_R", -1.5f) })
        {
            Make("WHEELC", new Vector3(0, 0.5f, 0), Make(wheel, new Vector3(0, 0, z), vehicle.transform).transform);
        }
        return vehicle;
    }

    private static GameObject Car(string name, VehicleAudio audio, Material paint)
    {
        var car = Prefab(name);
        car.tag = "AutonomousVehicle";
        Add<CarAI>(car);
        Add<TrafficSimulation.VehiclePhysics>(car, ("Topspeed", 10f));
        Add<SphereCollider>(car, ("radius", 1f));
        Add<TrafficSimCarAudio>(car, ("m_AudioSettings", audio));
        var body = Make("Body", Vector3.zero, car.transform);
        Add<RandomColourAndScale>(body, ("m_TargetMesh", Add<MeshRenderer>(body, ("m_Material", paint))));
        return car;
    }

    private static GameObject Make(string name, Vector3 position, float yaw = 0) => Make(name, position, null, yaw);

    private static GameObject Make(string name, Vector3 position, Transform parent, float yaw = 0)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent, false);
        gameObject.transform.localPosition = position;
        gameObject.transform.localRotation = Quaternion.Euler(0, yaw, 0);
        return gameObject;
    }

    // Prefabs are inactive and never wake; their clones do.
    private static GameObject Prefab(string name)
    {
        var prefab = new GameObject(name);
        prefab.SetActive(false);
        return prefab;
    }

    private static AudioClip Clip(string name) => new AudioClip { name = name };

    private static AudioCollection Clips(params string[] names) =>
        Asset<AudioCollection>(("m_Clips", names.Select(Clip).ToList()));

    private static T Asset<T>(params (string Field, object Value)[] values) where T : ScriptableObject =>
        Set(ScriptableObject.CreateInstance<T>(), values);

    // The values a scene would hold, set before the objects wake.
    private static T Add<T>(GameObject gameObject, params (string Field, object Value)[] values) where T : Component =>
        Set(gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>(), values);

    private static T Set<T>(T target, (string Field, object Value)[] values)
    {
        foreach (var (field, value) in values)
        {
            FieldInfo info = null;
            for (var type = target.GetType(); info == null; type = type.BaseType)
            {
                info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            info.SetValue(target, value);
        }
        return target;
    }
}
