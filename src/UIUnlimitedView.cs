/*
 * Declares the events that open and close a view showing a number of hours, and declares the view
 * itself. Setup writes the hours with an H suffix. Closing raises CloseUnlimitedViewEvent after
 * the base close work.
 */
using WelnetoFramework;
using UnityEngine;
using UnityEngine.UI;

public class ShowUnlimitedViewEvent : WelnetoGameEvent
{
    public int hours;

    public ShowUnlimitedViewEvent(int time)
    {
        hours = time;
    }
}
public class CloseUnlimitedViewEvent : WelnetoGameEvent
{
    public CloseUnlimitedViewEvent()
    {
    }
}

public class UIUnlimitedView : UIMoveAnimationView
{
    public Text timeLabel;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Setup(int hours)
    {
        // A value of 24 makes the label read 24H.
        timeLabel.text = hours.ToString() + "H";
    }

    public override void PostClose()
    {
        base.PostClose();

        // Raised after base.PostClose; UIWeeklyCardSaleView listens for it and closes itself.
        WelnetoEventManager.instance.Raise(new CloseUnlimitedViewEvent());
    }
}
