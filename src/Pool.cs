/*
 * A scene-wide pool of pre-made effect objects: Awake stores this component in a static instance,
 * and Spawn takes the next object from the effect at index id, moves it to pos and restarts it.
 */
using UnityEngine;

public class Pool : MonoBehaviour
{
	[SerializeField]
	private Effect[] effects;

	private static Pool instance;

	private static GameObject effect;

	public static void Spawn(int id, Vector3 pos)
	{
		// Awake must already have run, and id must be a valid index into effects.
		effect = instance.effects[id].GetNext();
		effect.transform.position = pos;
		// Turning it off and then on fires OnEnable again, which restarts an object that is still
		// active from its last use.
		effect.SetActive(value: false);
		effect.SetActive(value: true);
	}

	private void Awake()
	{
		instance = this;
	}

	[System.Serializable]
	public class Effect
	{
		public GameObject[] objs;

		private int current = -1;

		public GameObject GetNext()
		{
			// Round-robin: with 3 objects, current goes 0, 1, 2, 0, so the oldest object is
			// reused.
			current++;
			if (objs.Length <= current)
			{
				current = 0;
			}
			return objs[current];
		}
	}
}
