/*
 * Runs the wave schedule as a four-state machine in Update. States 0, 1 and 2 enter the next
 * level, wave and subwave once enough time has passed. State 3 spawns enemies, at most one per
 * frame, and then steps back down a state. Finishing a stage also advances that stage's index.
 * curTime is shared by all the states and is zeroed by Refresh on every transition and spawn, so
 * each threshold counts from the last one.
 */
using UnityEngine;
using SimpleJSON;
using System;
using System.IO;
using System.Xml.Serialization;

public class script_spawner : MonoBehaviour {
    public GameObject[] spawners;
    public Level[] levels;
    int curLevelMax, curWaveMax, curSubWaveMax;
    public int curEnemyMax;
    public int curState;
    int curLevel, curWave, curSubWave;
    public int curEnemy;
    Enemy[] curEnemies, curEnemiesMax;
    float curCooldown, curTime;
    int lastSpawn;
    public float[] spawnWeight;
    public float totWeight;
    public float levelTime=1f;
    public float weight=10;

    /// <summary>
    /// Copies an object by writing it to XML in memory and reading it back, so the copy shares no
    /// reference with the original. XmlSerializer needs a public type with a parameterless
    /// constructor, which Enemy has.
    /// </summary>
    public static T DeepClone<T>(T obj)
    {
        using (var ms = new MemoryStream())
        {
            var formatter = new XmlSerializer(typeof(T));
            formatter.Serialize(ms, obj);
            ms.Position = 0;
            return (T) formatter.Deserialize(ms);
        }
    }

    void Spawn(String type)
    {
        GameObject toSpawn = (GameObject) Instantiate(Resources.Load(type));

        GameObject selectedSpawner = null;
        int max=spawnWeight.Length;
        // Picks a spawner with a chance proportional to its weight by adding up each spawner's
        // share of totWeight until the sum reaches a random value in the range 0 to 1.
        float rand = UnityEngine.Random.Range(0f, 1f);
        int i = 0;
        float cur = 0f;

        for(i=0;i<max;i++)
        {
            cur += spawnWeight[i]/ totWeight;
            if(cur >= rand)
            {
                selectedSpawner = spawners[i];
                break;
            }
        }

        // Reached only if the loop ran past the end, for example when rounding leaves the summed
        // shares just under rand. In that case i equals max, so i-- selects the last spawner.
        if(selectedSpawner == null)
        {
            i--;
            selectedSpawner = spawners [i];
        }
        // Resets the chosen weight to 1, adds weight to every other spawner, and keeps totWeight
        // equal to the sum. With three spawners at 1 and weight 10, choosing index 1 gives weights
        // 11, 1, 11 and totWeight 3 - 0 + 20 = 23, so the spawner just used becomes least likely.
        totWeight -= spawnWeight [i] - 1f;
        spawnWeight [i] = 1f;
        for(int j=0;j<max;j++)
        {
            if (i == j)
                continue;
            else
                spawnWeight [j] += weight;
        }
        totWeight += weight * (max-1);

        toSpawn.transform.position = selectedSpawner.transform.position;
    }

    void Update()
    {
        // Until the parsed schedule exists, copies the static array from script_jsonToSpawn and
        // waits for the next frame.
        if(levels == null)
        {
            levels = script_jsonToSpawn.levels;
            return;
        }
        curLevelMax = levels.Length;
        curTime += Time.deltaTime;
        switch(curState)
        {
            case 0: // Near End of Level
            {
                // Once curLevel has gone past the last level, this state does nothing further.
                if(curLevel < curLevelMax)
                {
                    if(curTime > levels[curLevel].time)
                    {
                        curState++;
                        curWaveMax = levels [curLevel].waves.Length;
                            GameObject Music = GameObject.FindGameObjectWithTag("Shakey");

                        curWave = 0;
                        // Adds up the enemy amounts of the level's first wave and gives the total
                        // to the Color_Change component on the object tagged Shakey, as both its
                        // max and its current count.
                        float totEnemies = 0f;
                        for(int i=0;i<levels[curLevel].waves[curWave].subWaves.Length;i++)
                            for (int j = 0; j < levels[curLevel].waves [curWave].subWaves [i].enemies.Length; j++)
                                totEnemies += levels[curLevel].waves [curWave].subWaves [i].enemies [j].amount;

                            Music.GetComponent<Color_Change>().maxEnemies = totEnemies;
                            Music.GetComponent<Color_Change>().curEnemies = totEnemies;

                        Refresh();
                    }
                }
                    break;
        }

            case 1: // Near End of Wave
                {
                    if (curWave < curWaveMax)
                    {
                        if (curTime > levels [curLevel].time)
                        {
                            curState++;
                            curSubWave = 0;
                            curSubWaveMax = levels [curLevel].waves [curWave].subWaves.Length;
                            Refresh ();
                        }
                    } else
                    {
                        // All waves of this level are done, so go back to state 0 and move on to
                        // the next level.
                        curState--;
                        curLevel++;
                        Refresh ();
                    }
                    break;
                }

            case 2: // Near End of SubWave
                {
                    if (curSubWave < curSubWaveMax)
                    {
                        if (curTime > levels [curLevel].waves [curWave].time)
                        {
                            curState++;
                            int count = 0;
                            curEnemyMax = levels [curLevel].waves [curWave].subWaves [curSubWave].enemies.Length;
                            // curEnemies gets independent clones whose amount and cooldown are
                            // used up while spawning. curEnemiesMax keeps unchanged copies to
                            // restore cooldowns from, and levels itself is left untouched.
                            curEnemies = new Enemy[curEnemyMax];
                            curEnemiesMax = new Enemy[curEnemyMax];
                            for (int i = 0; i < curEnemyMax; i++)
                            {
                                count += levels [curLevel].waves [curWave].subWaves [curSubWave].enemies [i].amount;
                                curEnemies [i] = DeepClone<Enemy>(levels [curLevel].waves [curWave].subWaves [curSubWave].enemies [i]);
                                curEnemiesMax [i] = DeepClone<Enemy>(levels [curLevel].waves [curWave].subWaves [curSubWave].enemies [i]);
                            }
                            curEnemy = 0;
                            // curEnemyMax was first used as the array length and now holds the
                            // total number of enemies left. For example, amounts of 3 and 2 give
                            // 5.
                            curEnemyMax = count;
                            Refresh ();
                        }
                    } else
                    {
                        curWave ++;
                        curState--;
                        Refresh ();
                    }
                    break;
                }

            case 3: // Spawning
                {
                    string canSpawn = string.Empty;
                    // curEnemy stays 0 here, so this state keeps spawning until curEnemyMax has
                    // been counted down to zero.
                    if (curEnemy < curEnemyMax)
                    {
                        for (int i = 0; i < curEnemies.Length; i++)
                        {
                            Enemy cur = curEnemies [i];
                            cur.cooldown -= Time.deltaTime;
                            if (cur.amount > 0)
                            {
                                    // Only the first ready entry in array order spawns each frame.
                                    // Because Refresh zeroes curTime, the subwave's time must pass
                                    // again before the next spawn.
                                    if (cur.cooldown <= 0 && curTime >= levels [curLevel].waves [curWave].subWaves [curSubWave].time && canSpawn == string.Empty)
                                {
                                    canSpawn = cur.type;
                                    cur.cooldown = curEnemiesMax [i].cooldown;
                                    cur.amount -= 1;
                                    curEnemyMax --;
                                    Refresh ();
                                }
                            }
                        }
                        if (canSpawn != string.Empty)
                            Spawn (canSpawn);
                    } else
                    {
                        curSubWave ++;
                        curState--;
                        Refresh ();
                    }
                    break;
                }
        }
    }

    void Refresh()
    {
        curTime = 0;
    }
		
    void Start () {
        // Every spawner starts at weight 1, so totWeight starts equal to the number of spawners.
        totWeight = spawners.Length;
        spawnWeight = new float[Mathf.RoundToInt(totWeight)];
        for(int i=0;i<totWeight;i++)
        {
            spawnWeight [i] = 1f;
        }
    }
}

public class Level
{
    public float time;
    public Wave[] waves;
}
public class Wave
{
    public float time;
    public SubWave[] subWaves;
}
public class SubWave
{
    public float time;
    public Enemy[] enemies;
}
[Serializable]
public class Enemy
{
    public string type=string.Empty;
    public int amount;
    public float cooldown;
    public int spawnPoint=-1;
}
