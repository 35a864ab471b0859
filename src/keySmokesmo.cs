using UnityEngine;

public class keySmokesmo : MonoBehaviour {
    /// <summary>
    /// Set by smokin on each puff it emits: its size factor and its velocity.
    /// </summary>
    public float shrinkSize;
    public Vector3 dir;
}
