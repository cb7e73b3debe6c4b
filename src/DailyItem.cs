/*
 * Shows one day's tile in a daily reward list and pays it out after a rewarded video. Start greys
 * out claimed days and highlights unclaimed days whose id the saved Daily counter has reached.
 * Press starts the video through an Android class. It copies this tile's reward and UI references
 * into static fields, which the completion callback Vediosucess uses instead of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyItem : MonoBehaviour
{
    [SerializeField]
    Text DayText, reWardText;
    [SerializeField]
    Image image;
    [SerializeField]
    int Reward;
    [SerializeField]
    int id;
    static Color usedColor = new Color(0, 0, 0, 0.1882353f),
        availableColor = new Color(0f, 1f, 0.005835056f, 0.4352941f);
    bool useable = false;

    public static int mReward;
    public static Text mDayText;
    public static Image mImage;
    public static bool mUseable = false;
    public static Text mReWardText;
    // Start is called before the first frame update
    void Start()
    {

        Debug.LogError("####DailyItem####" + SaveSystem.GetInt("Daily"));
        // Day 7 gets an extra text prefix before its amount.
        if (id == 7)
        {
            reWardText.text = "或   " + Reward.ToString();

        }
        else
        {
            reWardText.text = Reward.ToString();

        }
        if (SaveSystem.HasKey("DailyUsed"+id))
        {
            DayText.color = Color.gray;
            reWardText.color = Color.gray;
            foreach (Image i in GetComponentsInChildren<Image>())
            {
                i.color = Color.gray;
            }
            image.color = usedColor;
            return;
        }
        else
        {
            if (SaveSystem.GetInt("Daily") >= id)
            {
                useable = true;
                DayText.color = Color.green;
                reWardText.color = Color.green;
                image.color = availableColor;

            }
        }
        mUseable = true;
    }
    public void Press() {
        if (useable)
        {
            AndroidJavaClass ADManager = new AndroidJavaClass("com.xiaomiad.ADManager");
            ADManager.CallStatic("ShowVideo", gameObject.name);
            mReward = Reward;
            mImage = image;
            mDayText = DayText;
            mReWardText = reWardText;
           
        }
    }
    public void Vediosucess(string id)
    {
        // Replaces this tile's id with the parsed string, so the saved claim flag follows the
        // value passed in.
        this.id = int.Parse(id);
        SaveSystem.SetInt("DailyUsed" + this.id, 1);
        if(this.id == 7)
        {
            // On day 7 the first claim unlocks a character. If that character is already owned,
            // money is paid instead.
            if(!SaveSystem.HasKey("char"+3)){
                SaveSystem.SetInt("char" + 3, 1);
                CharacterItem.RefreshItems();
            }else
            MoneyPanelScript.AddMoney(mReward, 0);
        }
        else
        MoneyPanelScript.AddMoney(mReward, 0);
        mDayText.color = Color.gray;
        mReWardText.color = Color.gray;
        foreach (Image i in GetComponentsInChildren<Image>())
        {
            i.color = Color.gray;
        }
        mImage.color = usedColor;
        useable = false;
    }
}
