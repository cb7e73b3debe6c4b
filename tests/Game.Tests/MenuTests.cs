using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class MenuTests : HostTest
{
    MainScript ModeScreen(out GameObject[] elements)
    {
        var main = Add<MainScript>("Main");
        main.GameModeText = Label("Mode");
        main.RecordText = Label("Record");
        main.StartBtn = Btn("Start");
        elements = new GameObject[12];
        main.ModeElements = new MainScript.Elements[12];
        for (int i = 0; i < 12; i++)
        {
            elements[i] = new GameObject("Mode" + i);
            main.ModeElements[i] = new MainScript.Elements { e = new[] { elements[i] } };
        }
        return main;
    }

    [Fact]
    public void M1_PickAMode_CyclesThroughTheSelectableModesAndSavesIt()
    {
        SaveSystem.SetInt("offlinerecord", 3);
        var main = Activate(ModeScreen(out var elements));
        Player.Step();

        Assert.Equal(1, PlayerPrefs.GetInt("Mode"));
        Assert.True(elements[1].activeSelf);
        Assert.False(elements[0].activeSelf);
        Assert.Contains("3", main.RecordText.text);

        main.NextSelectMode();
        Assert.Equal(10, PlayerPrefs.GetInt("Mode"));
        Assert.True(elements[10].activeSelf);
        Assert.False(elements[1].activeSelf);
        main.NextSelectMode();
        Assert.Equal(0, PlayerPrefs.GetInt("Mode"));
        main.PrevSelectMode();
        Assert.Equal(10, PlayerPrefs.GetInt("Mode"));
        Assert.True(main.StartBtn.interactable);
        NoErrors();
    }
}
