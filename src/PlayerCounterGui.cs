/*
 * Keeps a set of distinct player ids and shows their count; Add ignores duplicates and Del ignores
 * unknown ids, but both refresh the text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerCounterGui : MonoBehaviour {

    [SerializeField] Text text;

    public List<int> counts = new List<int>();
    public bool win;

    public void Add(int id)
    {
        if (!counts.Contains(id))
        {
            counts.Add(id);
        }
        text.text = counts.Count.ToString();
    }

    public void Del(int id)
    {
        if (counts.Contains(id))
        {
            counts.Remove(id);
        }
        text.text = counts.Count.ToString();
        // Below two players outside the infection modes, the local player ends the round; win is
        // set only while alive, and once set it stops this from running again.
        if (counts.Count < 2 && CoverShooter.CharacterMotor.myPlayerT && !win 
            && !GameModes.Breadinfection && !GameModes.BreadinfectionParty)
        {
            if (CoverShooter.CharacterMotor.myPlayer.IsAlive)
            {
                win = true;
            }
            CoverShooter.CharacterMotor.myPlayerT.GetComponent<CoverShooter.CharacterHealth>().RespawnOrEndGame(false);
        }

    }
}
