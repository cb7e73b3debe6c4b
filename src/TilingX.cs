/*
 * Keeps a texture's horizontal tiling in proportion to the object's x scale, so widening the
 * object repeats the texture. On quality levels 0 and 1 it swaps in LowMaterial and drives
 * "_MainTex"; otherwise it drives "_NoiseTex".
 */
using UnityEngine;

public class TilingX : MonoBehaviour
{

    public Material material;
    float fullX;
    Vector2 scale;

    float sfullX;

    [SerializeField] Material LowMaterial;

    int qualityLevel;

    // Start is called before the first frame update
    void Start()
    {
        qualityLevel = QualitySettings.GetQualityLevel();
        
        Renderer rend = GetComponent<Renderer>();

        if (qualityLevel == 0 || qualityLevel == 1)
        {
            rend.material = LowMaterial;

            material = rend.material;
            fullX = transform.localScale.x;
            scale = material.GetTextureScale("_MainTex");
        }
        else
        {
            material = rend.material;
            fullX = transform.localScale.x;
            scale = material.GetTextureScale("_NoiseTex");
        }
        sfullX = scale.x;
    }

    // Update is called once per frame
    void Update()
    {
        // Example: starting x scale 2 with texture x scale 4; at x scale 3 this sets 4 * 3 / 2 =
        // 6.
        scale.x = sfullX * transform.localScale.x / fullX;

        if (qualityLevel == 0 || qualityLevel == 1)
            material.SetTextureScale("_MainTex", scale);
        else
            material.SetTextureScale("_NoiseTex", scale);
    }
}
