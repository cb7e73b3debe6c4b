/*
 * On wake, fires the serialized Android event once and then removes this component.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlatformEvents : MonoBehaviour {

    [SerializeField] UnityEvent IOSEvent;
    [SerializeField] UnityEvent AndroidEvent;
    // Use this for initialization
    void Awake () {
		AndroidEvent.Invoke();
        Destroy(this);
    }
}
