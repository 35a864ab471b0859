// The start: does the engine's part and no more. It builds one scene in code, as an inspector
// would set it up, sends Start to all, then runs frames and prints what happens.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

GameObject waves = new GameObject("Waves");
// The wave data is read from the file named by the first argument; run without one, args[0] throws
// before any object exists.
waves.AddComponent<script_jsonToSpawn>().waveInfoRaw = File.ReadAllText(args[0]);
script_spawner spawner = waves.AddComponent<script_spawner>();
waves.GetComponent<script_jsonToSpawn>().outScript = spawner;
// Three spawners on a line at z 20 with x = 10i - 10, which gives -10, 0 and 10.
spawner.spawners = new GameObject[3];
for (int i = 0; i < 3; i++)
{
    spawner.spawners[i] = new GameObject("Spawner" + i);
    spawner.spawners[i].transform.position = new Vector3(10f * i - 10f, 0f, 20f);
}

// The counters sit on an object tagged "Shakey", the same tag the tests use to find them; the loop
// below prints them once a level starts.
GameObject music = new GameObject("Music") { tag = "Shakey" };
Color_Change counters = music.AddComponent<Color_Change>();
GameObject player = new GameObject("Player") { tag = "Player" };

GameObject stone = new GameObject("StoneEnemy");
NavMeshAgent agent = stone.AddComponent<NavMeshAgent>();
stone.AddComponent<stoneEnemyLeash>();
stone.AddComponent<enemyStone>().leash = player;
Animator animator = stone.AddComponent<Animator>();
stone.transform.position = new Vector3(0f, 0f, 10f);
GameObject joint = new GameObject("joint1");
joint.transform.SetParent(stone.transform);
joint.transform.position = new Vector3(2f, 0f, 12f);
// State behaviours are not components, so no message reaches them; the loop calls their
// OnStateEnter at frame 50 and OnStateExit at frame 100 by hand.
StateMachineBehaviour[] attackState = { new Test(), new cancelAttack() };

GameObject sword = new GameObject("Sword");
playerAttack attack = sword.AddComponent<playerAttack>();
MeshRenderer mesh = sword.AddComponent<MeshRenderer>();
sword.AddComponent<swordTimer>();

GameObject canvas = new GameObject("Canvas");
// Resources.Load returns a blank object kept out of GameObject.live, so the prefab itself gets no
// messages; each copy of it carries the keySmokesmo added here.
GameObject smokePrefab = (GameObject) Resources.Load("Smoke");
smokePrefab.AddComponent<keySmokesmo>();
smokin smoke = new GameObject("Smoker").AddComponent<smokin>();
smoke.canv = canvas;
smoke.smokePrefab = smokePrefab;
smoke.smokePercent = 0.5f;
smoke.CD = 0.5f;
smoke.initSpeed = 5f;

// Start goes once to every object made so far, over a copy of the list because Start may add
// objects; anything created later never gets Start.
foreach (GameObject g in GameObject.live.ToArray())
    g.SendMessage("Start");

// Total number of enemies that all levels call for: the sum of amount over every enemy entry. The
// loop below runs until that many have appeared.
int total = script_jsonToSpawn.levels.Sum(l => l.waves.Sum(w => w.subWaves.Sum(s => s.enemies.Sum(e => e.amount))));
int spawned = 0, state = 0;
bool active = false, shown = true;
Time.deltaTime = 0.02f;
// At least 250 frames (5 s at 0.02 s each) so the sword, smoke and attack events show, then on
// until every enemy has spawned, but never past 30000 frames (600 s) if some never appear.
for (int frame = 1; (spawned < total || frame <= 250) && frame < 30000; frame++)
{
    // Frame 50 is 1.00 s and frame 100 is 2.00 s.
    float time = frame * Time.deltaTime;
    // The player slides along x at one unit per second, so the stone enemy's destination keeps
    // changing.
    player.transform.position = new Vector3(time, 0f, 0f);
    if (frame == 50)
    {
        animator.SetBool("attack", true);
        foreach (StateMachineBehaviour behaviour in attackState)
            behaviour.OnStateEnter(animator, new AnimatorStateInfo(), 0);
    }
    if (frame == 100)
    {
        foreach (StateMachineBehaviour behaviour in attackState)
            behaviour.OnStateExit(animator, new AnimatorStateInfo(), 0);
        Console.WriteLine($"{time:F2}s attack state left: attack={animator.GetBool("attack")}, enemy at {stone.transform.position}, yaw {stone.transform.eulerAngles.y:F1}");
    }
    // Only objects that existed when the frame began get Update and FixedUpdate; the snapshot also
    // lets the next loop find what this frame created.
    GameObject[] before = GameObject.live.ToArray();
    foreach (GameObject g in before)
    {
        g.SendMessage("Update");
        g.SendMessage("FixedUpdate");
    }
    // Only objects with no parent are counted, which leaves out the smoke puffs placed under the
    // canvas, so spawned counts enemies alone.
    foreach (GameObject g in GameObject.live.Except(before).Where(g => g.transform.parent == null))
    {
        spawned++;
        Console.WriteLine($"{time:F2}s spawn {g.name.Replace("(Clone)", "")} at {g.transform.position}");
    }
    // Printed only on the step from state 0 to 1, not on every frame spent in state 1.
    if (spawner.curState == 1 && state == 0)
        Console.WriteLine($"{time:F2}s level starts: Color_Change maxEnemies={counters.maxEnemies}, curEnemies={counters.curEnemies}");
    state = spawner.curState;
    // The assignment inside the message records the new value, so each change prints once; the
    // mesh check below works the same way.
    if (attack.active != active)
        Console.WriteLine($"{time:F2}s sword damage window {((active = attack.active) ? "opens" : "closes")}");
    if (mesh.enabled != shown)
        Console.WriteLine($"{time:F2}s sword mesh {((shown = mesh.enabled) ? "shown" : "hidden")}");
    // Every 250 frames, that is every 5 s.
    if (frame % 250 == 0)
        Console.WriteLine($"{time:F2}s enemy destination {agent.destination}, player at {player.transform.position}");
}

// Puffs are told apart from other objects by having the canvas as their parent.
keySmokesmo[] puffs = GameObject.live.Where(g => g.transform.parent == canvas.transform).Select(g => g.GetComponent<keySmokesmo>()).ToArray();
Console.WriteLine($"smoke puffs: {puffs.Length}");
if (puffs.Length > 0)
    Console.WriteLine($"one puff has shrinkSize {puffs[0].shrinkSize:F2} and speed {puffs[0].dir.magnitude:F2}");
Console.WriteLine($"spawned {spawned} of {total} enemies");
