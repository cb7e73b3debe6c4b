using UnityEngine;

public class AddMustRotate : MonoBehaviour {
    private Quaternion lastr;

    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void LateUpdate() {
        // Applied every frame without deltaTime, so the wobble per second scales with the frame
        // rate.
        transform.rotation *= Quaternion.Euler(Mathf.Cos(Time.time * 2) * 0.008f, Mathf.Sin(Time.time * 2) * 0.008f, 0);
        lastr = transform.rotation;
    }
}
