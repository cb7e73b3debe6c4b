// Stand-in for UnityEngine.AI's NavMesh, NavMeshHit, NavMeshPath and NavMeshAgent: the whole world is walkable, paths are straight lines.
using System;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathInvalid = 2
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public sealed class NavMeshPath
    {
        Vector3[] points = new Vector3[0];

        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

        public Vector3[] corners
        {
            get => (Vector3[])points.Clone();
            internal set => points = value;
        }

        public void ClearCorners()
        {
            points = new Vector3[0];
            status = NavMeshPathStatus.PathInvalid;
        }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // This stub always succeeds at the source point, ignoring maxDistance and areaMask,
            // while Unity returns false when no NavMesh lies within maxDistance.
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        public NavMeshPath path { get; set; } = new NavMeshPath();

        public bool SetPath(NavMeshPath path)
        {
            this.path = path;
            return path.status != NavMeshPathStatus.PathInvalid;
        }
    }
}
