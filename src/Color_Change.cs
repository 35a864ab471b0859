using UnityEngine;

public class Color_Change : MonoBehaviour {
    /// <summary>
    /// Enemy counters of the current level, set by script_spawner when a level starts.
    /// </summary>
    public float maxEnemies;
    public float curEnemies;
}
