/*
 * Hooks scene loading before the first scene loads, so every load of build index 0 runs BuildScene
 * and rebuilds the village from nothing. BuildScene makes the ground and sun, the player and its
 * camera rig, the NPCs, pickups, goblins and gate, then one object per manager type, and last
 * calls WorldBuilder.BuildAll. Components are added before their fields are set, so each Awake
 * sees defaults for its own fields but can see every object built earlier. CameraFollow then moves
 * the camera pivot onto the player in LateUpdate, after every Update of the frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// There is no scene file: each load of scene 0 builds the village in code. The order matters,
/// since each Awake reads the objects and managers made before it.
/// </summary>
public static class GameBootstrap
{
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void Init()
    {
        // The handler stays subscribed, so a later SceneManager.LoadScene(0) builds a fresh
        // village too; loads of any other index build nothing.
        SceneManager.sceneLoaded += (scene, mode) => { if (scene.buildIndex == 0) BuildScene(); };
    }

    static void BuildScene()
    {
        // A flat box whose top is y = 0, and the sun that DayNightCycle turns.
        var ground = GameObject.CreatePrimitive(PrimitiveType.Cube);
        ground.name = "Ground";
        // A unit cube 1 high centred at y = -0.5 spans -0.5 to 0; at 300 wide and deep it reaches
        // 150 units each way from the origin.
        ground.transform.position = new Vector3(0, -0.5f, 0);
        ground.transform.localScale = new Vector3(300, 1, 300);
        new GameObject("Sun", typeof(Light)).GetComponent<Light>().type = LightType.Directional;

        // The player stands at the origin with its pivot at the feet; the camera orbits on a pivot that follows it.
        var player = new GameObject("Player");
        player.tag = "Player";
        // A centre of y = 1 lifts the collider off the feet pivot; a capsule of height 2 then
        // spans y 0 to 2.
        player.AddComponent<CapsuleCollider>().center = new Vector3(0, 1, 0);
        player.AddComponent<Health>();
        var controller = player.AddComponent<ThirdPersonController>();
        var pivot = new GameObject("CameraPivot", typeof(CameraFollow));
        pivot.GetComponent<CameraFollow>().target = player.transform;
        var cam = new GameObject("Main Camera", typeof(Camera));
        cam.transform.SetParent(pivot.transform, false);
        // These values are local to the pivot, so the camera sits 3 up and 6 behind the player,
        // pitched 15 degrees down; passing false to SetParent keeps them local.
        cam.transform.localPosition = new Vector3(0, 3, -6);
        cam.transform.localEulerAngles = new Vector3(15, 0, 0);
        // These are set after AddComponent, so the controller's Awake has already run with both
        // still null.
        controller.cameraPivot = pivot.transform;
        controller.cameraTransform = cam.transform;

        MakeNpc("Wizard", new Vector3(0, 1, 6), "The relic lies beyond the north gate. Prove your worth first: bring me five gold coins.",
            "The stars are restless tonight.", "Holloway has seen better days.");
        var smith = MakeNpc("Blacksmith", new Vector3(-8, 1, 10), "Five coins, well earned. Take this key to the gate.",
            "Mind the forge, traveler.", "Goblins took my best iron.");
        smith.givesItemTag = "Key";
        // Like the NPC fields and the other routine settings, routineType is set only after
        // NPCRoutine's Awake; the merchant gets no waypoints.
        smith.gameObject.AddComponent<NPCRoutine>().routineType = "merchant";
        var guard = GameObject.CreatePrimitive(PrimitiveType.Capsule);
        guard.name = "Guard";
        guard.transform.position = new Vector3(12, 1, -6);
        var patrol = guard.AddComponent<NPCRoutine>();
        patrol.routineType = "guard";
        patrol.waypoints = new[] { Point("GuardPost", new Vector3(12, 1, -6)), Point("GuardWatch", new Vector3(12, 1, 6)) };
        // Inactive: the blacksmith's drop is cloned from it.
        MakePickup("Key", PrimitiveType.Cube, new Vector3(0, 0.5f, 0)).SetActive(false);

        // Five coins in a row at x = 6: i = 0..4 gives z = 2, 4, 6, 8, 10.
        for (int i = 0; i < 5; i++) MakePickup("Coin", PrimitiveType.Cylinder, new Vector3(6, 0.5f, 2 + i * 2));
        MakePickup("Health", PrimitiveType.Sphere, new Vector3(-6, 0.5f, 0));

        for (int i = 0; i < 3; i++)
        {
            var goblin = GameObject.CreatePrimitive(PrimitiveType.Capsule);
            goblin.name = "Goblin" + i;
            goblin.tag = "Goblin";
            // Goblins stand at x = -8, 0 and 8, each spawning at z 40 with its own pair of markers
            // at z 38 and 44.
            var x = -8 + i * 8;
            goblin.transform.position = new Vector3(x, 1, 40);
            // The Rigidbody goes on before EnemyAI, so EnemyAI's Awake can already find it.
            goblin.AddComponent<Rigidbody>();
            goblin.AddComponent<EnemyAI>().waypoints = new[] { Point("GoblinPost" + i, new Vector3(x, 1, 38)), Point("GoblinWatch" + i, new Vector3(x, 1, 44)) };
        }

        // The gate blocks the north road; entering the trigger before it opens it with the key.
        var gate = GameObject.CreatePrimitive(PrimitiveType.Cube);
        gate.name = "Gate";
        gate.tag = "Gate";
        // 6 wide and 4 high, centred at y = 2, so it stands from the ground to y = 4 across x -3
        // to 3.
        gate.transform.position = new Vector3(0, 2, 60);
        gate.transform.localScale = new Vector3(6, 4, 0.5f);
        var gateTrigger = new GameObject("GateTrigger", typeof(BoxCollider), typeof(GateTrigger));
        // The 6 x 2 x 2 zone spans z 56 to 58, just short of the gate's south face at z 59.75; the
        // relic lies beyond the gate at z 64.
        gateTrigger.transform.position = new Vector3(0, 1, 57);
        var zone = gateTrigger.GetComponent<BoxCollider>();
        zone.isTrigger = true;
        zone.size = new Vector3(6, 2, 2);
        MakePickup("Relic", PrimitiveType.Sphere, new Vector3(0, 0.5f, 64));

        // Each constructor adds its manager and wakes it at once, so the managers wake one after
        // another in this list order, after every world object above.
        foreach (var manager in new[] { typeof(ContentManager), typeof(StoryManager), typeof(PlayerProgression), typeof(EquipmentSystem),
            typeof(FactionSystem), typeof(QuestManager), typeof(DialogueSystem), typeof(SaveSystem), typeof(EndingSystem),
            typeof(WorldEvents), typeof(DayNightCycle), typeof(GameManager), typeof(HUD), typeof(DialogueUI) })
            new GameObject(manager.Name, manager);

        WorldBuilder.BuildAll();
    }

    /// <summary>
    /// The tag doubles as the object's name; NPC's Awake runs inside AddComponent, before questLine
    /// and lines are filled in.
    /// </summary>
    static NPC MakeNpc(string tag, Vector3 position, string questLine, params string[] lines)
    {
        var go = GameObject.CreatePrimitive(PrimitiveType.Capsule);
        go.name = tag;
        go.tag = tag;
        go.transform.position = position;
        var npc = go.AddComponent<NPC>();
        npc.name = tag;
        npc.questLine = questLine;
        npc.lines = lines;
        return npc;
    }

    static GameObject MakePickup(string itemTag, PrimitiveType shape, Vector3 position)
    {
        var go = GameObject.CreatePrimitive(shape);
        go.name = itemTag;
        go.tag = itemTag;
        go.transform.position = position;
        // Pickups are half-size primitives; the key is deactivated only after its ItemPickup has
        // already woken.
        go.transform.localScale = Vector3.one * 0.5f;
        var pickup = go.AddComponent<ItemPickup>();
        pickup.itemTag = itemTag;
        pickup.displayName = itemTag;
        return go;
    }

    static Transform Point(string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        return go.transform;
    }
}

/// <summary>Keeps the camera pivot on the player.</summary>
public class CameraFollow : MonoBehaviour
{
    public Transform target;

    void LateUpdate()
    {
        // Copies position only and leaves the pivot's rotation alone; once the player is
        // destroyed, the pivot stays where it was.
        if (target) transform.position = target.position;
    }
}
