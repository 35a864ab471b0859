/*
 * Times one sword swing on fixed steps. Damage starts after startDamage seconds and stops after
 * duration more, which is 0.35 to 0.48 seconds by default. The component then destroys itself, and
 * OnDestroy hides the mesh.
 */
using UnityEngine;

public class swordTimer : MonoBehaviour {

    float curTime;
    bool started;
    public float startDamage = 0.35f;
    public float duration = 0.13f;

	// Use this for initialization
	void Start () {
	}
	
	void OnDestroy () {
        GetComponent<playerAttack>().active = false;
        GetComponent<MeshRenderer>().enabled = false;
    }

    void FixedUpdate()
    {
        curTime += Time.deltaTime;
        if(curTime >= startDamage && !started)
        {
            started = true;
            GetComponent<playerAttack>().AttackStart();
        }
        if (curTime >= startDamage+duration)
        {
            GetComponent<playerAttack>().active = false;
            Destroy(this);
        }
    }
}
