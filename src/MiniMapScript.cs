/*
 * Draws a minimap of the player, enemies and storm circle as UI elements, and toggles it between a
 * small player-centered view and a large full-screen map. Enemies enter and leave through the
 * static Register and UnRegister calls, which need the instance set by Awake. Update places every
 * marker each frame, converting world offsets on the XZ plane into UI XY positions scaled by Zoom.
 * ShowMap reparents and rescales the map image and frame, then restores them when called again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MiniMapScript : MonoBehaviour
{
    [SerializeField]
    private RectTransform Arrow;
    [SerializeField]
    private GameObject EnemyPoint;

    private RectTransform rt;
    private float mapX, mapY;

    public List<Transform> enemies = new List<Transform>();
    private List<Transform> enemyPoints = new List<Transform>();

    Vector3 rotation = Vector3.zero;
    Vector3 pos = Vector3.zero, mapPos = Vector3.zero, spos = Vector3.zero;

    readonly Vector3 MapCenter = new Vector3(0, 0, 0);

    /// <summary>
    /// Set in Awake; the last MiniMapScript to awaken receives all registrations.
    /// </summary>
    static MiniMapScript instance;
    public SpawnEnemies spawnEnemies;

    [SerializeField]
    private RectTransform stormCircle;
    [SerializeField]
    private GameObject stormBG;
    [SerializeField]
    private Transform StormCylinder;
    bool StormAvailable;

    // Reference to the third person camera.
    CoverShooter.ThirdPersonCamera tpc;
    Transform enemy;
    float scale;
    [SerializeField]
    float Zoom = 0.1f;
    Transform Target;
    Vector3 TargetPos;

    // full display map
    bool fullMap;

    [SerializeField]
    RectTransform Map;

    [SerializeField]
    float mapRadius = 60;

    Transform MapMask;

    Vector3 rtPos;
    Vector3 t_localScale;

    [SerializeField]
    GameObject FullMapOff;

    Sprite CircleSprite;

    void Awake()
    {
        instance = this;
        rt = GetComponent<RectTransform>();
        Vector2 v = rt.sizeDelta;
        mapX = v.x / 2 - 5;
        mapY = v.y / 2 - 5;
    }

    /// <summary>
    /// Markers are made only in mode 0; Update pairs markers with enemies by list position, not by
    /// identity.
    /// </summary>
    public static void Register(Transform enemy)
    {
        if (instance)
        {
            instance.enemies.Add(enemy);
            instance.spawnEnemies.enemiesCM.Add(enemy.GetComponent<CoverShooter.CharacterMotor>());
            if (PlayerPrefs.GetInt("Mode", 1)==0)
            {
                instance.enemyPoints.Add(Instantiate(instance.EnemyPoint, instance.transform).transform);
            }
        }
    }
    /// <summary>
    /// Destroys the last marker rather than one tied to the removed enemy, keeping the counts equal
    /// while markers stay positional.
    /// </summary>
    public static void UnRegister(Transform enemy)
    {
        if (instance.enemies.Contains(enemy))
        {
            instance.enemies.Remove(enemy);
            instance.spawnEnemies.enemiesCM.Remove(enemy.GetComponent<CoverShooter.CharacterMotor>());
            if (PlayerPrefs.GetInt("Mode", 1)==0)
            {
                Transform t = instance.enemyPoints[instance.enemyPoints.Count - 1];
                instance.enemyPoints.RemoveAt(instance.enemyPoints.Count - 1);
                Destroy(t.gameObject);
            }
        }
    }
    void Start()
    {
        tpc = IngameManager.instance.Camera;
        if (IngameManager.isBattleRoyale)
        {
            stormCircle.gameObject.SetActive(true);
            stormBG.SetActive(true);
            StormCylinder = IngameManager.instance.StormCylinder;
            StormAvailable = true;
        }
        else
        {
            stormCircle.gameObject.SetActive(false);
            stormBG.SetActive(false);
        }
    }

    /// <summary>
    /// Alternate calls open and close the full map. Values saved on opening, such as the anchored
    /// position, local scale and storm sprite, are restored on closing.
    /// </summary>
    public void ShowMap()
    {
        if (!fullMap)
        {
            fullMap = true;
            IngameManager.instance.Camera.IsCrosshairEnabled = false;
            rtPos = rt.anchoredPosition;
            FullMapOff.transform.SetAsLastSibling();
            FullMapOff.SetActive(true);
            MapMask = Map.parent;
            // Moves the map out from under its original parent, which is saved in MapMask and
            // restored on closing.
            Map.SetParent(transform.parent);
            float scale = 0.666666666f;
            Map.localScale = new Vector3(scale, scale, scale);
            Color c = Map.GetComponent<Image>().color;
            c.a = 1;
            Map.GetComponent<Image>().color = c;
            t_localScale = transform.localScale;
            transform.localScale = new Vector3(scale, scale, scale);
            rt.sizeDelta = new Vector2(720, 720);

            c = GetComponent<Image>().color;
            c.a = 0;
            GetComponent<Image>().color = c;
            stormBG.transform.localScale = Vector3.one;
            Image img = stormBG.GetComponent<Image>();
            CircleSprite = img.sprite;
            img.sprite = null;
            Arrow.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            transform.position = new Vector3(Screen.width / 2, Screen.height / 2);
            transform.SetAsLastSibling();
        }
        else
        {
            IngameManager.instance.Camera.IsCrosshairEnabled = true;
            rt.anchoredPosition = rtPos;
            Arrow.localScale = new Vector3(1, 1, 1);
            rt.sizeDelta = new Vector2(118, 118);
            Map.SetParent(MapMask);
            Map.localScale = Vector3.one;
            Color c = Map.GetComponent<Image>().color;
            c.a = 0.45f;
            Map.GetComponent<Image>().color = c;
            transform.localScale = t_localScale;
            c = GetComponent<Image>().color;
            c.a = 0.18f;
            stormBG.transform.localScale = new Vector3(0.917f, 0.917f, 0.917f);
            stormBG.GetComponent<Image>().sprite = CircleSprite;
            GetComponent<Image>().color = c;
            FullMapOff.SetActive(false);
            fullMap = false;
        }
    }

    /// <summary>
    /// In minimap view the map is centered on the player, so the background moves while the arrow
    /// stays in the middle; in full view MapCenter is the center and the arrow moves instead.
    /// </summary>
    void Update()
    {
        if (tpc.Target)
            Target = tpc.Target.transform;
        if (!Target)
        {
            return;
        }
        if (!fullMap)
        {
            TargetPos = Target.position;
        }
        else
        {
            TargetPos = MapCenter;
        }
        if (StormAvailable)
        {
            pos = (StormCylinder.transform.position - TargetPos) * Zoom;
            spos.x = pos.x;
            spos.z = 0;
            spos.y = pos.z;
            stormCircle.localPosition = spos;
            // The circle's UI scale copies the storm cylinder's x scale.
            scale = StormCylinder.localScale.x;
            stormCircle.localScale = Vector3.one * scale;
        }
        // UI z rotation turns opposite to world yaw, so the yaw is negated to keep the arrow on
        // the player's heading.
        rotation.z = -Target.rotation.eulerAngles.y;
        Arrow.rotation = Quaternion.Euler(rotation);
        // World x stays x and world z becomes UI y; for example, with Zoom 0.1, a point 100 units
        // along z shows 10 units above the center.
        pos = (Target.position - TargetPos) * Zoom;
        mapPos.x = pos.x;
        mapPos.z = pos.y;
        mapPos.y = pos.z;
        Arrow.localPosition = mapPos;
        pos = (MapCenter - TargetPos) * Zoom;
        mapPos.x = pos.x;
        mapPos.z = pos.y;
        mapPos.y = pos.z;
        Map.localPosition = mapPos;
        for (int i = 0; i < enemyPoints.Count; i++)
        {
            enemy = enemies[i];
            pos = (enemy.transform.position - TargetPos) * Zoom;
            mapPos.x = pos.x;
            mapPos.z = pos.y;
            mapPos.y = pos.z;
            // In minimap view, markers beyond mapRadius are pinned to its edge; for example, an
            // enemy at 80 on x is drawn at 60.
            if (!fullMap && mapPos.magnitude > mapRadius)
            {
                mapPos=mapPos.normalized * mapRadius;
            }
            enemyPoints[i].localPosition = mapPos;
        }
    }
}
