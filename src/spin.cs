using UnityEngine;

public class spin : MonoBehaviour {

    [Range(0.0f, 1000.0f)]
    public float RotationSpeed;

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        // deltaTime makes RotationSpeed degrees per second around the local up axis.
        transform.Rotate(Vector3.up * Time.deltaTime * RotationSpeed);
    }

}
