using UnityEngine;

public class enemyStone : MonoBehaviour {
    /// <summary>
    /// The object the stone enemy is held to; Test turns the enemy toward it when the attack ends.
    /// </summary>
    public GameObject leash;
}
