using UnityEngine;

public class HouseScript : MonoBehaviour
{
	[SerializeField]
	Door[] doors;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
	[System.Serializable]
	public class Door
	{
		public GameObject Mesh;
		public GameObject Collider;
	}
}
