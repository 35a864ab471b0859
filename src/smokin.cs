using UnityEngine;

public class smokin : MonoBehaviour {
    public GameObject canv;
    public GameObject smokePrefab;
    public float smokePercent;
    public float CD;
    public float initSpeed;
    float curTime;

	// Use this for initialization
	void Start () {
	
	}

    // Update is called once per frame
    void Update () {
        curTime += Time.deltaTime;
        // When smokePercent is 1 or more, the left side never exceeds a positive CD, so no smoke
        // is emitted. Subtracting the interval CD / (1-smokePercent) keeps the leftover time.
        if(curTime * (1-smokePercent) > CD)
        {
            curTime -= CD / (1-smokePercent);
            GameObject toInstantiate = Instantiate(smokePrefab) as GameObject;
            toInstantiate.transform.position = transform.position;
            toInstantiate.transform.SetParent(canv.transform);
            toInstantiate.GetComponent<keySmokesmo>().shrinkSize = Random.Range(0.5f,2f);
            toInstantiate.GetComponent<keySmokesmo>().dir = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
            // The speed is drawn from [initSpeed, initSpeed+10].
            toInstantiate.GetComponent<keySmokesmo>().dir = toInstantiate.GetComponent<keySmokesmo>().dir.normalized * Random.Range(initSpeed,initSpeed+10);
        }
    }
}
