using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each script joined to the others as the engine joins them, then the rules they rest on. The
/// engine's stand-in keeps static state, so these run one at a time and each removes what it made.
/// </summary>
public class ScriptTests : IDisposable
{
    public void Dispose()
    {
        foreach (GameObject g in GameObject.live.ToArray())
            UnityEngine.Object.Destroy(g);
    }

    /// <summary>
    /// Objects not passed in, such as spawned clones, get no messages; within a frame each object
    /// gets Update and then FixedUpdate before the next object.
    /// </summary>
    static void Frames(int count, float deltaTime, params GameObject[] objects)
    {
        Time.deltaTime = deltaTime;
        for (int i = 0; i < count; i++)
            foreach (GameObject g in objects)
            {
                g.SendMessage("Update");
                g.SendMessage("FixedUpdate");
            }
    }

    static string Enemy(string type, int amount, string cooldown)
    {
        // cooldown goes in as raw text so "0.2" lands in the JSON as a number; Enemy("Bat", 3,
        // "0") gives {"type":"Bat","amount":3,"cooldown":0}, with no spawnPosition key.
        return "{\"type\":\"" + type + "\",\"amount\":" + amount + ",\"cooldown\":" + cooldown + "}";
    }

    static string SubWave(params string[] enemies) { return "{\"time\":0,\"enemies\":[" + string.Join(",", enemies) + "]}"; }
    /// <summary>
    /// Wave writes its list under the key "subwaves"; both helpers fix time at 0.
    /// </summary>
    static string Wave(params string[] subWaves) { return "{\"time\":0,\"subwaves\":[" + string.Join(",", subWaves) + "]}"; }

    /// <summary>A wave object with three spawners and the "Shakey" object, after Start.</summary>
    static GameObject WaveScene(string levels)
    {
        GameObject waves = new GameObject("Waves");
        waves.AddComponent<script_jsonToSpawn>().waveInfoRaw = "{\"levels\":[" + levels + "]}";
        script_spawner spawner = waves.AddComponent<script_spawner>();
        spawner.spawners = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            spawner.spawners[i] = new GameObject("Spawner" + i);
            spawner.spawners[i].transform.position = new Vector3(i, 0f, 5f);
        }
        new GameObject("Music") { tag = "Shakey" }.AddComponent<Color_Change>();
        // Only the wave object gets Start; the spawners and the "Shakey" object get no messages at
        // all.
        waves.SendMessage("Start");
        return waves;
    }

    static GameObject[] Spawned()
    {
        return GameObject.live.Where(g => g.name.EndsWith("(Clone)")).ToArray();
    }

    // Wave data and spawning

    [Fact]
    public void WaveDataIsParsedIntoLevels()
    {
        // The Golem entry has no spawnPosition, and the test expects it to read as 0; the second
        // level has an empty waves array.
        WaveScene("{\"time\":1.5,\"waves\":[{\"time\":2,\"subwaves\":[{\"time\":0.25,\"enemies\":["
            + "{\"type\":\"Bat\",\"spawnPosition\":2,\"amount\":3,\"cooldown\":0.5}," + Enemy("Golem", 1, "4") + "]}]}]},{\"time\":3,\"waves\":[]}");

        Level[] levels = script_jsonToSpawn.levels;
        Assert.Equal(2, levels.Length);
        Assert.Equal(1.5f, levels[0].time);
        Assert.Equal(2f, levels[0].waves[0].time);
        Assert.Equal(0.25f, levels[0].waves[0].subWaves[0].time);
        Enemy bat = levels[0].waves[0].subWaves[0].enemies[0];
        // The JSON key spawnPosition ends up in the spawnPoint field.
        Assert.Equal(("Bat", 2, 3, 0.5f), (bat.type, bat.spawnPoint, bat.amount, bat.cooldown));
        Assert.Equal(0, levels[0].waves[0].subWaves[0].enemies[1].spawnPoint);
        Assert.Empty(levels[1].waves);
    }

    [Fact]
    public void SpawnerSetsCountersAndSpawnsEachEnemyAtASpawner()
    {
        GameObject waves = WaveScene("{\"time\":0,\"waves\":[" + Wave(SubWave(Enemy("Bat", 3, "0"), Enemy("Golem", 2, "0"))) + "]}");

        // 40 frames of 0.1 s, that is 4 s, to let every enemy appear.
        Frames(40, 0.1f, waves);

        Color_Change counters = GameObject.FindGameObjectWithTag("Shakey").GetComponent<Color_Change>();
        // Both counters equal 3 bats plus 2 golems, that is 5.
        Assert.Equal((5f, 5f), (counters.maxEnemies, counters.curEnemies));
        Assert.Equal(3, Spawned().Count(g => g.name == "Bat(Clone)"));
        Assert.Equal(2, Spawned().Count(g => g.name == "Golem(Clone)"));
        Vector3[] spawners = waves.GetComponent<script_spawner>().spawners.Select(s => s.transform.position).ToArray();
        // Every clone sits exactly on one of the three spawner positions.
        Assert.All(Spawned(), g => Assert.Contains(g.transform.position, spawners));
    }

    [Fact]
    public void SpawnMakesTheUsedSpawnerTheLeastLikely()
    {
        GameObject waves = WaveScene("{\"time\":0,\"waves\":[" + Wave(SubWave(Enemy("Bat", 1, "0"))) + "]}");

        Frames(40, 0.1f, waves);

        script_spawner spawner = waves.GetComponent<script_spawner>();
        Assert.Single(Spawned());
        // After one spawn the weights are 1, 11 and 11, which sum to 23 with the used spawner
        // lowest; sorting keeps the check independent of which spawner was picked.
        Assert.Equal(new[] { 1f, 11f, 11f }, spawner.spawnWeight.OrderBy(w => w));
        Assert.Equal(23f, spawner.totWeight);
    }

    [Fact]
    public void SubWavesAndWavesSpawnInOrderAndLeaveTheLevelsAlone()
    {
        GameObject waves = WaveScene("{\"time\":0,\"waves\":["
            + Wave(SubWave(Enemy("A", 2, "0.2"), Enemy("B", 1, "0.2")), SubWave(Enemy("C", 2, "0.2"))) + "," + Wave(SubWave(Enemy("D", 1, "0"))) + "]}");

        string order = "";
        for (int i = 0; i < 100; i++)
        {
            int before = GameObject.live.Count;
            Frames(1, 0.1f, waves);
            // Skip(before) yields the objects this frame added, in creation order, and each adds
            // the first letter of its name.
            order += string.Concat(GameObject.live.Skip(before).Select(g => g.name[0]));
        }

        // Within the first subwave A and B may come in any order, hence the sort; then the second
        // subwave's C's and the second wave's D follow in that order.
        Assert.Equal("AAB", string.Concat(order.Take(3).OrderBy(c => c)));
        Assert.Equal("CCD", order.Substring(3));
        Enemy a = script_jsonToSpawn.levels[0].waves[0].subWaves[0].enemies[0];
        // Spawning does not use up the parsed data: the first entry still holds amount 2 and
        // cooldown 0.2.
        Assert.Equal((2, 0.2f), (a.amount, a.cooldown));
    }

    // Stone enemy

    static NavMeshAgent StoneEnemy(GameObject stone)
    {
        NavMeshAgent agent = stone.AddComponent<NavMeshAgent>();
        stone.AddComponent<stoneEnemyLeash>();
        // Start is sent only after both components are in place.
        stone.SendMessage("Start");
        return agent;
    }

    [Fact]
    public void StoneEnemyChasesThePlayer()
    {
        GameObject player = new GameObject("Player") { tag = "Player" };
        player.transform.position = new Vector3(1f, 2f, 3f);
        GameObject stone = new GameObject("Stone");
        NavMeshAgent agent = StoneEnemy(stone);

        // After each frame the destination equals the player's current position.
        Frames(1, 0.1f, stone);
        Assert.Equal(new Vector3(1f, 2f, 3f), agent.destination);
        player.transform.position = new Vector3(4f, 5f, 6f);
        Frames(1, 0.1f, stone);
        Assert.Equal(new Vector3(4f, 5f, 6f), agent.destination);
    }

    [Fact]
    public void StoneEnemyWithoutPlayerKeepsItsDestination()
    {
        GameObject stone = new GameObject("Stone");
        NavMeshAgent agent = StoneEnemy(stone);
        // With no object tagged "Player" in the scene, the destination set here must survive three
        // frames.
        agent.destination = new Vector3(7f, 7f, 7f);

        Frames(3, 0.1f, stone);

        Assert.Equal(new Vector3(7f, 7f, 7f), agent.destination);
    }

    // Sword

    [Fact]
    public void SwordOpensAndClosesItsDamageWindow()
    {
        GameObject sword = new GameObject("Sword");
        playerAttack attack = sword.AddComponent<playerAttack>();
        MeshRenderer mesh = sword.AddComponent<MeshRenderer>();
        sword.AddComponent<swordTimer>();
        sword.SendMessage("Start");

        // Three frames of 0.1 s (0.3 s) leave the window shut. The fourth frame opens it and shows
        // the mesh; the fifth closes it, hides the mesh and removes the swordTimer.
        Frames(3, 0.1f, sword);
        Assert.False(attack.active);
        Frames(1, 0.1f, sword);
        Assert.True(attack.active);
        Assert.True(mesh.enabled);
        Frames(1, 0.1f, sword);
        Assert.False(attack.active);
        Assert.False(mesh.enabled);
        Assert.Null(sword.GetComponent<swordTimer>());
    }

    // Smoke

    static GameObject Smoker(float smokePercent, GameObject canvas)
    {
        // The prefab is a blank object outside GameObject.live, so it is never updated; its clones
        // carry the keySmokesmo added here.
        GameObject prefab = (GameObject) Resources.Load("Smoke");
        prefab.AddComponent<keySmokesmo>();
        GameObject emitter = new GameObject("Smoker");
        emitter.transform.position = new Vector3(1f, 1f, 1f);
        smokin smoke = emitter.AddComponent<smokin>();
        smoke.canv = canvas;
        smoke.smokePrefab = prefab;
        smoke.smokePercent = smokePercent;
        smoke.CD = 0.5f;
        smoke.initSpeed = 5f;
        emitter.SendMessage("Start");
        return emitter;
    }

    [Fact]
    public void SmokeEmitsPuffsUnderTheCanvas()
    {
        GameObject canvas = new GameObject("Canvas");
        // With smokePercent 0, three frames of 1 s must give exactly three puffs, one per frame,
        // although each frame spans two 0.5 s cooldowns.
        Frames(3, 1f, Smoker(0f, canvas));

        GameObject[] puffs = GameObject.live.Where(g => g.transform.parent == canvas.transform).ToArray();
        Assert.Equal(3, puffs.Length);
        Assert.All(puffs, puff =>
        {
            keySmokesmo key = puff.GetComponent<keySmokesmo>();
            Assert.InRange(key.shrinkSize, 0.5f, 2f);
            // The speed is checked to lie between initSpeed 5 and 15, with a small float tolerance
            // at each end.
            Assert.InRange(key.dir.magnitude, 4.999f, 15.001f);
            // Each puff starts at the emitter's position (1, 1, 1).
            Assert.Equal(new Vector3(1f, 1f, 1f), puff.transform.position);
        });

        GameObject halfCanvas = new GameObject("Canvas");
        // A separate canvas keeps this count apart from the first emitter's puffs: six frames of
        // 0.5 s at smokePercent 0.5 must give two.
        Frames(6, 0.5f, Smoker(0.5f, halfCanvas));
        Assert.Equal(2, GameObject.live.Count(g => g.transform.parent == halfCanvas.transform));
    }

    [Fact]
    public void NoSmokeAtFullSmokePercent()
    {
        GameObject canvas = new GameObject("Canvas");
        Frames(3, 1f, Smoker(1f, canvas));

        // At smokePercent 1 no puff may appear at all.
        Assert.DoesNotContain(GameObject.live, g => g.transform.parent == canvas.transform);
    }

    // Attack state behaviours

    [Fact]
    public void AttackFlagIsClearedOnEnterAndExit()
    {
        Animator animator = new GameObject("Stone").AddComponent<Animator>();
        cancelAttack behaviour = new cancelAttack();

        animator.SetBool("attack", true);
        // cancelAttack must clear "attack" both when the state is entered and when it is left.
        behaviour.OnStateEnter(animator, new AnimatorStateInfo(), 0);
        Assert.False(animator.GetBool("attack"));
        animator.SetBool("attack", true);
        behaviour.OnStateExit(animator, new AnimatorStateInfo(), 0);
        Assert.False(animator.GetBool("attack"));
    }

    [Fact]
    public void AttackStateMovesTheRootToTheJointAndTurnsItTowardTheLeash()
    {
        GameObject stone = new GameObject("Stone");
        Animator animator = stone.AddComponent<Animator>();
        GameObject leash = new GameObject("Player");
        leash.transform.position = new Vector3(6f, 2f, 7f);
        stone.AddComponent<enemyStone>().leash = leash;
        GameObject joint = new GameObject("joint1");
        joint.transform.SetParent(stone.transform);
        joint.transform.position = new Vector3(3f, 0f, 4f);
        Test behaviour = new Test();
        // A second Test on another animator, with its own joint1, must not disturb what the first
        // Test recorded when it entered.
        Animator other = new GameObject("Stone2").AddComponent<Animator>();
        new GameObject("joint1").transform.SetParent(other.transform);

        behaviour.OnStateEnter(animator, new AnimatorStateInfo(), 0);
        new Test().OnStateEnter(other, new AnimatorStateInfo(), 0);
        // Moving the joint after entry must not matter: the exit uses the joint position taken at
        // entry.
        joint.transform.position = new Vector3(9f, 9f, 9f);
        behaviour.OnStateExit(animator, new AnimatorStateInfo(), 0);

        // The root ends at the entry-time joint (3, 0, 4). The leash is then at (6, 2, 7) - (3, 0,
        // 4) = (3, 2, 3), so the yaw is atan2(3, 3) = 45°, and the pitch stays 0 even though the
        // leash is 2 units higher.
        Assert.Equal(new Vector3(3f, 0f, 4f), stone.transform.position);
        Assert.Equal(0f, stone.transform.eulerAngles.x);
        Assert.Equal(45f, stone.transform.eulerAngles.y, 3);
        Assert.Equal(0f, stone.transform.eulerAngles.z);
    }
}
