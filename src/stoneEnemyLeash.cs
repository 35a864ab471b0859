using UnityEngine;

public class stoneEnemyLeash : MonoBehaviour {
	
    NavMeshAgent agent;
    public GameObject target;
	
	// Use this for initialization
	void Start () {
        agent = GetComponent<NavMeshAgent>();
        // The target is looked up once. If no object is tagged "Player", the agent never gets a
        // destination.
        target = GameObject.FindGameObjectWithTag("Player");
	}
	
	// Update is called once per frame
	void Update () {
	    if(target == null)
        {
            return;
        } else
        {
            agent.destination = target.transform.position;
        }
	}
}
