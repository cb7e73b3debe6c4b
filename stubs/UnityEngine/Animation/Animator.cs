// Stand-in for UnityEngine's Animator: parameters accepted and not kept, humanoid bones found by name, and a current state set by the last trigger.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HumanBodyBones
    {
        Hips = 0,
        Spine = 7,
        Head = 10,
        RightHand = 18,
        UpperChest = 54
    }

    public struct AnimatorStateInfo
    {
        internal string state;

        public bool IsName(string name)
        {
            return state != null && (name == state || name == "Base Layer." + state);
        }
    }

    public class Animator : Behaviour
    {
        string state;
        float stateEnd;

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetTrigger(string name)
        {
            state = name;
            float length = runtimeAnimatorController is null ? 0f : runtimeAnimatorController.StateLength(name);
            stateEnd = length > 0f && speed > 0f ? Time.time + length / speed : float.PositiveInfinity;
        }

        public void SetBool(string name, bool value)
        {
        }

        public void SetFloat(string name, float value)
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // layerIndex is ignored in this stub. The last trigger reads as the current state
            // until its clip length divided by speed has passed, then as no state, while in Unity
            // the state comes from the controller's transitions.
            if (Time.time >= stateEnd)
            {
                state = null;
            }
            return new AnimatorStateInfo { state = state };
        }

        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            // Unlike Unity, which maps bones through the humanoid avatar, this stub searches
            // breadth-first for a name ending in the bone name, ignoring case. For Spine, a child
            // named "Spine" wins over "Spine1", which counts only as a fallback because it merely
            // contains the name.
            string bone = humanBoneId.ToString().ToLowerInvariant();
            Transform partial = null;
            var queue = new Queue<Transform>();
            queue.Enqueue(transform);
            while (queue.Count > 0)
            {
                Transform t = queue.Dequeue();
                string n = t.name.ToLowerInvariant();
                if (n.EndsWith(bone))
                {
                    return t;
                }
                if (partial == null && n.Contains(bone))
                {
                    partial = t;
                }
                foreach (Transform child in t)
                {
                    queue.Enqueue(child);
                }
            }
            return partial;
        }
    }
}
