using UnityEngine;

public class MaterialOffsetAnim : MonoBehaviour
{

    Material material;
    public float AddOffsetX = 0.1f;

    // Use this for initialization
    void Start()
    {
        material = GetComponent<Renderer>().material;
    }

    public float repeat = 100f;
    Vector2 v = new Vector2(0, 0);

    // Update is called once per frame
    void Update()
    {
        // Wraps the offset at repeat so the float stays small and keeps its precision over long
        // play. For example, 0.1 per second reaches 100 after 1000 seconds.
        v.x = ((AddOffsetX * Time.deltaTime) + v.x) % repeat;
        material.SetTextureOffset("_MainTex", v);
    }
}
