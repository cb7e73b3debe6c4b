using UnityEngine;

public class ligo : MonoBehaviour {
    // Use this for initialization
    void Start () {
        // Forces this renderer onto lightmap slot 14 at start.
        GetComponent<Renderer>().lightmapIndex = 14;
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
