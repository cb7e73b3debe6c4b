/*
 * Animates a newly built object into place. Without an Animator, Start lifts each enabled mesh
 * renderer's transform by 1 world unit, Update eases them back down, and then the component
 * removes itself. DestroyAnimator removes the Animator and this component 0.2 s after it is
 * called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuildingAnimator : MonoBehaviour {

    bool hasAnimator;
    Transform[] transforms;
    Vector3[] startPoses;
    Vector3[] endPoses;

    float timer;
    int len;

    void Start () {
        hasAnimator = GetComponent<Animator>() != null;
        if (!hasAnimator) {
            MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer>();
            List<Transform> trs = new List<Transform>();
            foreach (var mr in mrs) {
                if (mr.enabled) {
                    trs.Add(mr.transform);
                }
            }
            transforms = trs.ToArray();
            len = transforms.Length;
            startPoses = new Vector3[len];
            endPoses = new Vector3[len];
            for (int i = 0; i < len; i++) {
                endPoses[i] = transforms[i].localPosition;
                transforms[i].position += new Vector3(0, 1, 0);
                startPoses[i] = transforms[i].localPosition;
            }
        }
    }

    void Update () {
        if (!hasAnimator) {
            // The timer eases toward 1.2 rather than 1, so it passes 0.99 in finite time.
            timer = Mathf.Lerp(timer, 1.2f, Time.deltaTime * 3);
            // Lerp clamps its factor to 1, and part i uses timer × (len - i), so earlier parts
            // land first. With 4 parts at timer 0.25, part 0 has landed while part 3 is a quarter
            // of the way down.
            for (int i = 0; i < len; i++)
                transforms[i].localPosition = Vector3.Lerp(startPoses[i], endPoses[i], timer * (len - i));
            if (timer > 0.99f) {
                for (int i = 0; i < len; i++)
                    transforms[i].localPosition = endPoses[i];
                Destroy(this);
            }
        }
    }

    public void DestroyAnimator() {
        StartCoroutine(Wait());
    }

    IEnumerator Wait() {
        yield return new WaitForSeconds(0.2f);
        Destroy(GetComponent<Animator>());
        Destroy(this);
    }
}
