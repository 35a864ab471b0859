/*
 * Builds the shared wave schedule by parsing the JSON text in waveInfoRaw during Start and filling
 * the static levels array, nested as levels, then waves, then subwaves, then enemies.
 * script_spawner copies this static array on an Update that finds its own levels null, so spawning
 * waits until this parsing has run.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.Serialization;
public class script_jsonToSpawn : MonoBehaviour {
    public string waveInfoRaw;
    public script_spawner outScript;
    /// <summary>
    /// Static, so one parsed schedule is shared by every instance and is read through the class
    /// name.
    /// </summary>
    public static Level[] levels;
    void Start () {
        JSONNode waveInfo = JSON.Parse (waveInfoRaw);
        int levelCount = waveInfo ["levels"].Count;
        levels = new Level[levelCount];
        // Each array is sized from its node's Count before it is filled, so the indices match the
        // JSON order one to one.
        for (int i = 0; i < levelCount; i++) {
            JSONNode level = waveInfo ["levels" ] [ i ];
            levels [ i ] = new Level ();
            levels [ i ].time = level ["time"].AsFloat;
            int waveCount = level ["waves"].Count;
            levels [ i ].waves = new Wave[waveCount];
            Wave[] waves = levels [ i ].waves;
            for (int j = 0; j < waveCount; j++) {
                JSONNode wave = level ["waves" ] [ j ];
                waves [ j ] = new Wave ();
                waves [ j ].time = wave ["time"].AsFloat;
                int subWaveCount = wave ["subwaves"].Count;
                waves [ j ].subWaves = new SubWave[subWaveCount];
                SubWave[] subWaves = waves [ j ].subWaves;
                for (int k = 0; k < subWaveCount; k++) {
                    JSONNode subWave = wave ["subwaves" ] [ k ];
                    subWaves [ k ] = new SubWave ();
                    subWaves [ k ].time = subWave ["time"].AsFloat;
                    int enemyCount = subWave ["enemies"].Count;
                    subWaves [ k ].enemies = new Enemy[enemyCount];
                    Enemy[] enemies = subWaves [ k ].enemies;
                    for (int l = 0; l < enemyCount; l++) {
                        JSONNode enemy = subWave ["enemies" ] [ l ];
                        enemies [ l ] = new Enemy ();
                        enemies [ l ].type = enemy ["type"];
                        // The JSON key spawnPosition fills the spawnPoint field, and the key
                        // subwaves is all lowercase, unlike the subWaves field.
                        enemies [ l ].spawnPoint = enemy ["spawnPosition"].AsInt;
                        enemies [ l ].amount = enemy ["amount"].AsInt;
                        enemies [ l ].cooldown = enemy ["cooldown"].AsFloat;
                    }
                }
            }
        }
    }

    // Update is called once per frame
    void Update () {
	
    }
}
