/*
 * Shows a welcome-back reward list. Setup switches each reward slot on for a positive amount and
 * labels it with x followed by the amount.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIWelcomebackView : UIMoveAnimationView
{
    public List<GameObject> rewards;
    public List<Text> numbers;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Setup(List<int> reward)
    {
        // Loops over reward, so rewards and numbers need at least as many entries; slots past its
        // end are left unchanged.
        for (int i = 0; i < reward.Count; i++)
        {
            if (reward[i] > 0)
            {
                rewards[i].SetActive(true);
                // Slots 0 to 2 show a count such as x3. Later slots are hours, so an amount of 2
                // reads x2h.
                if (i < 3)
                {
                    numbers[i].text = "x" + reward[i].ToString();
                }
                else {
                    numbers[i].text = "x" + reward[i].ToString() + "h";
                }
            }
            else {
                rewards[i].SetActive(false);
            }
        }
    }
}
