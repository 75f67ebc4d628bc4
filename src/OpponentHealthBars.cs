/*
 * Drives three opponent slots in the HUD, each made of an object, a base blood bar, a bonus blood
 * bar and a name label. Callers reach it through the static opponentHealth reference set in Awake
 * and address slots by index 0 to 2. Any other index is ignored. SetBar maps health onto the two
 * bars.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpponentHealthBars : MonoBehaviour {

    public static OpponentHealthBars opponentHealth;

    public GameObject opponent0;
    public Image blood0;
    public Image bonusBlood0;
    public Text name0;

    public GameObject opponent1;
    public Image blood1;
    public Image bonusBlood1;
    public Text name1;

    public GameObject opponent2;
    public Image blood2;
    public Image bonusBlood2;
    public Text name2;


    private void Awake()
    {
        opponentHealth = this;
    }

    public void SetActive(int id, bool active)
    {
        switch (id)
        {
            case 0: opponent0.SetActive(active);
                break;
            case 1:
                opponent1.SetActive(active);
                  break;
              case 2:
                opponent2.SetActive(active);
                break;
            default: break;
        }  
    }

    public void SetName(int id, string name)
    {
        switch (id)
        {
            case 0:
                name0.text = name;
                break;
            case 1:
                name1.text = name;
                break;
            case 2:
                name2.text = name;
                break;
            default: break;
        }
    }

    public void SetHealth(int id, int hp)
    {
        switch (id)
        {
            case 0:
                SetBar(blood0, bonusBlood0, hp);
                break;
            case 1:
                SetBar(blood1, bonusBlood1, hp);
                break;
            case 2:
                SetBar(blood2, bonusBlood2, hp);
                break;
            default: break;
        }
    }

    /// <summary>
    /// Splits hp across two bars of 100 each: blood fills first and bonusBlood holds anything above
    /// 100, capped at 200. For example, hp 60 gives blood 0.6 and bonus 0, hp 150 gives blood 1 and
    /// bonus 0.5, and hp 0 or below empties both.
    /// </summary>
    private void SetBar(Image blood, Image bonusBlood, int hp)
    {
        if (hp <= 0)
        {
            bonusBlood.fillAmount = 0;
            blood.fillAmount = 0;
        }
        else if (hp <= 100)
        {
            bonusBlood.fillAmount = 0;
            blood.fillAmount = hp / 100f;
        }
        else
        {
            blood.fillAmount = 1;

            if (hp < 200)
            {
                bonusBlood.fillAmount = (hp - 100) / 100f;
            }
            else
            {
                bonusBlood.fillAmount = 1;
            }
        }
    }
}
