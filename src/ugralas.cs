/*
 * Bobs the object up and down on a sine of time, with amplitude jumpheight and angular rate
 * jumpspeed.
 */
using UnityEngine;
using UnityEngine.Events;

public class ugralas : MonoBehaviour {

    public int[] poko;

    [SerializeField] float jumpheight= 20;
    [SerializeField] float jumpspeed=3; 

    private float startY;

    private Vector3 v;

    public UnityEvent roko;

	// Use this for initialization
	void Start () {
        startY = transform.position.y;
    }
	
	// Update is called once per frame
	void FixedUpdate () {
        // Each step adds only the change in the sine, which keeps other movement. lastSinner
        // starts at 0, so the first step adds the whole sine value.
        v = transform.position;

        sinner = Mathf.Sin(Time.time * jumpspeed) * jumpheight;
        v.y +=  (sinner - lastSinner);

        transform.position = v;

        lastSinner = sinner;
    }


    private float sinner;
    private float lastSinner;

    void pok()
    {
        
    }
}
