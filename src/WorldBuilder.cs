/*
 * Builds five fixed scenery areas from Unity primitives, each under its own empty root GameObject
 * at a set world position. BuildAll calls the five area builders. Each builder makes its root,
 * creates children directly or through the Make* helpers, and parents each one with
 * SetParent(root, false), so the position it was given becomes an offset from that root. Trees,
 * shacks, ore and skeletons get positions from Random.Range, so the layout changes on every build
 * and nothing checks for overlap. MakeInscription is the only helper that adds gameplay: a trigger
 * collider and a DiscoveryPoint carrying the inscription text. Nothing records a previous build,
 * so a second call to BuildAll creates a second full set of areas.
 */
using UnityEngine;

/// <summary>
/// WorldBuilder: generates hidden areas (Dark Forest, Abandoned Mine, Ruins, Castle, Temple).
/// Run-once content builder.
/// </summary>
public static class WorldBuilder
{
    /// <summary>
    /// The five areas share no state and sit at separate roots, so their order only affects the
    /// order in which objects appear in the scene hierarchy.
    /// </summary>
    public static void BuildAll()
    {
        BuildForest();
        BuildMine();
        BuildRuins();
        BuildCastle();
        BuildTemple();
    }

    // ----------------- Forest -----------------
    static void BuildForest()
    {
        GameObject root = new GameObject("DarkForest");
        // The root is placed before children are attached. A child at local (10, 0, -5) therefore
        // ends at world (-70, 0, -45).
        root.transform.position = new Vector3(-80, 0, -40);

        // Dense trees
        for (int i = 0; i < 40; i++)
        {
            // With int arguments Random.Range excludes the maximum, so x and z are whole numbers
            // from -30 to 29.
            var tree = MakeTree("ForestTree" + i, new Vector3(Random.Range(-30, 30), 0, Random.Range(-30, 30)));
            // Passing false keeps the tree's localPosition, which was set while it had no parent,
            // as its offset from the forest root.
            tree.transform.SetParent(root.transform, false);
        }

        // Goblin camp
        var goblinCamp = MakeCamp("GoblinCamp", new Vector3(-10, 0, -10), new Color(0.4f, 0.3f, 0.2f));
        // The colour tints only the three tents; MakeCamp gives the fire its own orange.
        goblinCamp.transform.SetParent(root.transform, false);

        // Dead soldier camp
        var soldierCamp = MakeCamp("DeadSoldierCamp", new Vector3(15, 0, 12), new Color(0.3f, 0.3f, 0.35f));
        soldierCamp.transform.SetParent(root.transform, false);

        // Skeleton spawns
        for (int i = 0; i < 3; i++)
        {
            // Skeletons carry only the capsule and the collider that CreatePrimitive adds, with no
            // behaviour attached.
            var skeleton = MakeSkeleton("Skeleton" + i, new Vector3(Random.Range(-20, 20), 0, Random.Range(-20, 20)));
            skeleton.transform.SetParent(root.transform, false);
        }

        // Abandoned camp
        var abandonedCamp = MakeCamp("AbandonedCamp", new Vector3(5, 0, -18), new Color(0.45f, 0.4f, 0.3f));
        abandonedCamp.transform.SetParent(root.transform, false);

        // Inscription
        var insc = MakeInscription("OldLetter", new Vector3(6, 0.5f, -17), "To whoever finds this — the soldiers do not rest. Run.");
        // Local (6, 0.5, -17) puts the note beside AbandonedCamp at (5, 0, -18), which is world
        // (-74, 0.5, -57).
        insc.transform.SetParent(root.transform, false);
    }

    // ----------------- Mine -----------------
    static void BuildMine()
    {
        GameObject root = new GameObject("AbandonedMine");
        root.transform.position = new Vector3(80, 0, -60);

        // Old shacks
        for (int i = 0; i < 5; i++)
        {
            // x ranges over -15..14 and z over -10..9 because the int overload excludes the
            // maximum.
            var shack = MakeShack("Shack" + i, new Vector3(Random.Range(-15, 15), 0, Random.Range(-10, 10)));
            shack.transform.SetParent(root.transform, false);
        }

        // Mine entrance
        var entrance = GameObject.CreatePrimitive(PrimitiveType.Cube);
        entrance.name = "MineEntrance";
        entrance.transform.SetParent(root.transform, false);
        // A cube primitive is one unit centred on its pivot, so height 6 at y 3 spans y 0 to 6 and
        // stands on the ground. The tunnel, chamber and castle pieces use the same
        // centre-at-half-height rule.
        entrance.transform.localPosition = new Vector3(0, 3, -12);
        entrance.transform.localScale = new Vector3(8, 6, 2);
        // Reading Renderer.material gives this renderer its own material instance, so the colour
        // change does not alter the shared default material.
        entrance.GetComponent<MeshRenderer>().material.color = new Color(0.2f, 0.2f, 0.25f);

        // Hidden tunnel
        var tunnel = GameObject.CreatePrimitive(PrimitiveType.Cube);
        tunnel.name = "HiddenTunnel";
        tunnel.transform.SetParent(root.transform, false);
        tunnel.transform.localPosition = new Vector3(12, 1, -15);
        tunnel.transform.localScale = new Vector3(6, 2, 2);
        tunnel.GetComponent<MeshRenderer>().material.color = new Color(0.15f, 0.15f, 0.2f);

        // Ore deposits
        for (int i = 0; i < 4; i++)
        {
            var ore = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            ore.name = "OreDeposit" + i;
            ore.transform.SetParent(root.transform, false);
            // The sphere's radius is 0.4 after scaling, so a centre at y 0.5 leaves its bottom at
            // y 0.1.
            ore.transform.localPosition = new Vector3(Random.Range(-10, 10), 0.5f, Random.Range(-8, 8));
            ore.transform.localScale = Vector3.one * 0.8f;
            ore.GetComponent<MeshRenderer>().material.color = new Color(0.6f, 0.5f, 0.8f);
        }

        // Inscription
        var insc = MakeInscription("LostToolsNote", new Vector3(3, 0.5f, 3), "The tools are gone. So are the men.");
        // Finding this note grants XP and logs its text through the DiscoveryPoint that
        // MakeInscription attaches.
        insc.transform.SetParent(root.transform, false);
    }

    // ----------------- Ruins (underground) -----------------
    static void BuildRuins()
    {
        GameObject root = new GameObject("UndergroundRuins");
        root.transform.position = new Vector3(0, 0, -120);

        // Pillars
        for (int i = 0; i < 8; i++)
        {
            var pillar = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
            pillar.name = "Pillar" + i;
            pillar.transform.SetParent(root.transform, false);
            // i % 4 picks the column, giving x of -12, -4, 4 or 12. Integer division i / 4 picks
            // the row, giving z of -4 or 4. For example, i = 5 gives (1 - 1.5) * 8 = -4 and (1 -
            // 0.5) * 8 = 4, which is (-4, 5, 4).
            pillar.transform.localPosition = new Vector3((i % 4 - 1.5f) * 8, 5, (i / 4 - 0.5f) * 8);
            // A cylinder primitive is two units tall, so a y scale of 10 makes each pillar 20
            // tall; centred at y 5 it spans y -5 to 15.
            pillar.transform.localScale = new Vector3(2, 10, 2);
            pillar.GetComponent<MeshRenderer>().material.color = new Color(0.5f, 0.5f, 0.55f);
        }

        // Inscriptions
        var insc1 = MakeInscription("InscriptionChamber", new Vector3(0, 3, -8), "Here the Heart was sealed. Do not wake what sleeps.");
        // The trigger box is 1.5 tall around y 3, so it covers local y 2.25 to 3.75, and the
        // player's collider must reach that height.
        insc1.transform.SetParent(root.transform, false);

        // Sealed chamber
        var chamber = GameObject.CreatePrimitive(PrimitiveType.Cube);
        chamber.name = "SealChamber";
        chamber.transform.SetParent(root.transform, false);
        chamber.transform.localPosition = new Vector3(0, 2, 10);
        chamber.transform.localScale = new Vector3(6, 4, 6);
        chamber.GetComponent<MeshRenderer>().material.color = new Color(0.3f, 0.3f, 0.5f);

        // Skeleton guards
        for (int i = 0; i < 4; i++)
        {
            // Skeleton x ranges over -15..14 and z over -10..9.
            var skeleton = MakeSkeleton("RuinSkeleton" + i, new Vector3(Random.Range(-15, 15), 0, Random.Range(-10, 10)));
            skeleton.transform.SetParent(root.transform, false);
        }

        // Forgotten artifact
        var artifact = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        artifact.name = "ForgottenArtifact";
        artifact.transform.SetParent(root.transform, false);
        artifact.transform.localPosition = new Vector3(8, 0.5f, 8);
        artifact.transform.localScale = Vector3.one * 0.6f;
        // The artifact has only its primitive collider and no DiscoveryPoint, so touching it
        // grants nothing.
        artifact.GetComponent<MeshRenderer>().material.color = new Color(0.8f, 0.6f, 0.2f);
    }

    // ----------------- Castle -----------------
    static void BuildCastle()
    {
        GameObject root = new GameObject("RuinedCastle");
        root.transform.position = new Vector3(120, 0, 40);

        // Castle walls
        for (int i = 0; i < 4; i++)
        {
            var wall = GameObject.CreatePrimitive(PrimitiveType.Cube);
            wall.name = "CastleWall" + i;
            wall.transform.SetParent(root.transform, false);
            float angle = i * 90f;
            // Angles 0, 90, 180 and 270 place the walls at (25, 0), (0, 25), (-25, 0) and (0,
            // -25), up to float rounding of Cos and Sin. They stand 16 tall from y 0.
            wall.transform.localPosition = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad) * 25, 8, Mathf.Sin(angle * Mathf.Deg2Rad) * 25);
            // Each wall is 30 long, so it covers only ±15 of the 50-unit side, and the corners
            // between walls stay open.
            wall.transform.localScale = new Vector3(30, 16, 4);
            // A quarter turn lays each wall's long side across its axis, so the four enclose the
            // castle. This sets world rotation, which equals the local rotation only while the
            // castle root stays unrotated.
            wall.transform.rotation = Quaternion.Euler(0, angle + 90f, 0);
            wall.GetComponent<MeshRenderer>().material.color = new Color(0.55f, 0.55f, 0.6f);
        }

        // Throne room
        var throne = GameObject.CreatePrimitive(PrimitiveType.Cube);
        throne.name = "ThroneRoom";
        throne.transform.SetParent(root.transform, false);
        throne.transform.localPosition = new Vector3(0, 4, 0);
        throne.transform.localScale = new Vector3(12, 8, 12);
        throne.GetComponent<MeshRenderer>().material.color = new Color(0.45f, 0.45f, 0.5f);

        // Armory
        var armory = GameObject.CreatePrimitive(PrimitiveType.Cube);
        armory.name = "Armory";
        armory.transform.SetParent(root.transform, false);
        armory.transform.localPosition = new Vector3(-20, 3, 0);
        armory.transform.localScale = new Vector3(10, 6, 10);
        armory.GetComponent<MeshRenderer>().material.color = new Color(0.5f, 0.45f, 0.4f);

        // Faction banners
        for (int i = 0; i < 4; i++)
        {
            var banner = GameObject.CreatePrimitive(PrimitiveType.Cube);
            banner.name = "FactionBanner" + i;
            banner.transform.SetParent(root.transform, false);
            // Gives x positions of -15, -5, 5 and 15 along z -20.
            banner.transform.localPosition = new Vector3(-15 + i * 10, 6, -20);
            banner.transform.localScale = new Vector3(2, 6, 0.5f);
            // The array is rebuilt on every pass and indexed by i, so it must hold at least as
            // many colours as the loop has iterations.
            Color[] colors = {
                new Color(0.8f, 0.8f, 0.3f),  // gold
                new Color(0.9f, 0.9f, 0.9f),  // white
                new Color(0.3f, 0.2f, 0.5f),  // purple
                new Color(0.3f, 0.6f, 0.3f)   // green
            };
            banner.GetComponent<MeshRenderer>().material.color = colors[i];
        }
    }

    // ----------------- Temple -----------------
    static void BuildTemple()
    {
        GameObject root = new GameObject("ForgottenTemple");
        root.transform.position = new Vector3(-120, 0, 80);

        // Temple structure
        var baseTemple = GameObject.CreatePrimitive(PrimitiveType.Cube);
        baseTemple.name = "TempleBase";
        baseTemple.transform.SetParent(root.transform, false);
        baseTemple.transform.localPosition = new Vector3(0, 4, 0);
        // The base spans local x and z from -10 to 10 and y from 0 to 8.
        baseTemple.transform.localScale = new Vector3(20, 8, 20);
        baseTemple.GetComponent<MeshRenderer>().material.color = new Color(0.6f, 0.6f, 0.65f);

        // Altar
        var altar = GameObject.CreatePrimitive(PrimitiveType.Cube);
        altar.name = "Altar";
        altar.transform.SetParent(root.transform, false);
        // Height 3 centred at y 1.5 rests the altar on y 0.
        altar.transform.localPosition = new Vector3(0, 1.5f, 0);
        altar.transform.localScale = new Vector3(4, 3, 2);
        altar.GetComponent<MeshRenderer>().material.color = new Color(0.7f, 0.6f, 0.4f);

        // Truth relic (hidden)
        var relic = MakeInscription("RelicClue", new Vector3(6, 0.5f, 6), "The Heart is not a treasure. It is a cage. And the key is a name.");
        // Like every inscription, this relic grants XP and logs its text once when a Player-tagged
        // collider enters its trigger.
        relic.transform.SetParent(root.transform, false);

        // Hidden chamber
        var hidden = GameObject.CreatePrimitive(PrimitiveType.Cube);
        hidden.name = "HiddenTruthChamber";
        hidden.transform.SetParent(root.transform, false);
        hidden.transform.localPosition = new Vector3(-12, 2, -12);
        hidden.transform.localScale = new Vector3(6, 4, 6);
        hidden.GetComponent<MeshRenderer>().material.color = new Color(0.2f, 0.2f, 0.3f);

        // Temple artifacts
        for (int i = 0; i < 3; i++)
        {
            var art = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            art.name = "TempleArtifact" + i;
            art.transform.SetParent(root.transform, false);
            // Places the three artifacts at x -8, -3 and 2 in a row at z 8.
            art.transform.localPosition = new Vector3(-8 + i * 5, 0.5f, 8);
            art.transform.localScale = Vector3.one * 0.5f;
            art.GetComponent<MeshRenderer>().material.color = new Color(0.5f, 0.7f, 0.9f);
        }
    }

    // ----------------- Helpers -----------------
    static GameObject MakeTree(string name, Vector3 localPos)
    {
        GameObject g = new GameObject(name);
        // The new object has no parent yet, so this value is its world position until the caller
        // reparents it with worldPositionStays false. From then on it becomes an offset from the
        // area root.
        g.transform.localPosition = localPos;
        var trunk = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
        trunk.transform.SetParent(g.transform, false);
        trunk.transform.localPosition = new Vector3(0, 2, 0);
        // The trunk is 8 tall (2 × 4) centred at y 2, so it spans y -2 to 6. The foliage sphere at
        // y 5.5 with a y radius of 2.5 covers y 3 to 8.
        trunk.transform.localScale = new Vector3(0.8f, 4, 0.8f);
        trunk.GetComponent<MeshRenderer>().material.color = new Color(0.3f, 0.2f, 0.1f);
        var top = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        top.transform.SetParent(g.transform, false);
        top.transform.localPosition = new Vector3(0, 5.5f, 0);
        top.transform.localScale = new Vector3(4, 5, 4);
        top.GetComponent<MeshRenderer>().material.color = new Color(0.1f, 0.35f, 0.1f);
        return g;
    }

    /// <summary>
    /// Every child is set with local coordinates relative to g, so moving the camp moves its tents
    /// and fire together.
    /// </summary>
    static GameObject MakeCamp(string name, Vector3 localPos, Color color)
    {
        GameObject g = new GameObject(name);
        g.transform.localPosition = localPos;
        for (int i = 0; i < 3; i++)
        {
            var tent = GameObject.CreatePrimitive(PrimitiveType.Cube);
            tent.transform.SetParent(g.transform, false);
            // i * 3 - 3 places the three tents at x -3, 0 and 3, with the fire in front at z 3.
            tent.transform.localPosition = new Vector3(i * 3 - 3, 1.5f, 0);
            tent.transform.localScale = new Vector3(2.5f, 3, 2.5f);
            tent.GetComponent<MeshRenderer>().material.color = color;
        }
        var fire = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        fire.transform.SetParent(g.transform, false);
        fire.transform.localPosition = new Vector3(0, 0.5f, 3);
        fire.transform.localScale = Vector3.one * 0.6f;
        fire.GetComponent<MeshRenderer>().material.color = new Color(1, 0.5f, 0.2f);
        return g;
    }

    static GameObject MakeShack(string name, Vector3 localPos)
    {
        GameObject g = new GameObject(name);
        g.transform.localPosition = localPos;
        var wall = GameObject.CreatePrimitive(PrimitiveType.Cube);
        wall.transform.SetParent(g.transform, false);
        wall.transform.localPosition = new Vector3(0, 2, 0);
        // The walls span y 0 to 4, and the roof slab centred at 4.5 with thickness 1 sits exactly
        // on top.
        wall.transform.localScale = new Vector3(5, 4, 5);
        wall.GetComponent<MeshRenderer>().material.color = new Color(0.5f, 0.45f, 0.35f);
        var roof = GameObject.CreatePrimitive(PrimitiveType.Cube);
        roof.transform.SetParent(g.transform, false);
        roof.transform.localPosition = new Vector3(0, 4.5f, 0);
        roof.transform.localScale = new Vector3(6, 1, 6);
        // This sets world rotation, but g is still unparented and unrotated at this point. The
        // roof's local rotation is therefore 45° and stays so after reparenting.
        roof.transform.rotation = Quaternion.Euler(0, 45, 0);
        roof.GetComponent<MeshRenderer>().material.color = new Color(0.4f, 0.3f, 0.2f);
        return g;
    }

    static GameObject MakeSkeleton(string name, Vector3 localPos)
    {
        GameObject g = new GameObject(name);
        g.transform.localPosition = localPos;
        var body = GameObject.CreatePrimitive(PrimitiveType.Capsule);
        body.transform.SetParent(g.transform, false);
        body.transform.localPosition = new Vector3(0, 0.5f, 0);
        // A capsule primitive is two units tall, so a y scale of 0.5 makes the body 1 tall,
        // resting on y 0 when centred at 0.5.
        body.transform.localScale = new Vector3(0.4f, 0.5f, 0.4f);
        body.GetComponent<MeshRenderer>().material.color = new Color(0.8f, 0.8f, 0.75f);
        return g;
    }

    /// <summary>
    /// The trigger collider and the DiscoveryPoint go on g, not on the stone, so the DiscoveryPoint
    /// receives the trigger callback. g has no Rigidbody, so the entering Player must bring a
    /// Rigidbody or CharacterController for Unity to raise OnTriggerEnter.
    /// </summary>
    static GameObject MakeInscription(string name, Vector3 localPos, string text)
    {
        GameObject g = new GameObject(name);
        g.transform.localPosition = localPos;
        var stone = GameObject.CreatePrimitive(PrimitiveType.Cube);
        stone.transform.SetParent(g.transform, false);
        stone.transform.localPosition = Vector3.zero;
        stone.transform.localScale = new Vector3(1.5f, 1.0f, 0.3f);
        stone.GetComponent<MeshRenderer>().material.color = new Color(0.6f, 0.6f, 0.65f);
        var dp = g.AddComponent<DiscoveryPoint>();
        // A new DiscoveryPoint has discovered false, so each inscription fires exactly once.
        dp.description = text;
        var col = g.AddComponent<BoxCollider>();
        col.isTrigger = true;
        // The half-extents are (1.25, 0.75, 0.75) against the stone's (0.75, 0.5, 0.15). A player
        // is detected about 0.5 beyond the stone's sides and 0.6 in front of or behind it.
        col.size = new Vector3(2.5f, 1.5f, 1.5f);
        return g;
    }
}
