using UnityEngine;

public class playerAttack : MonoBehaviour {
    /// <summary>
    /// True while the sword's damage window is open.
    /// </summary>
    public bool active;

    public void AttackStart () {
        active = true;
    }
}
