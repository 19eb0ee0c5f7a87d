using System.Collections;
using CitrusFramework;
using UnityEngine;
using UnityEngine.UI;
using WelnetoFramework;
using Xunit;

public class FrameworkTests
{
    /// <summary>
    /// An empty component, there only to host coroutines and timers.
    /// </summary>
    class Runner : MonoBehaviour
    {
    }

    [Fact]
    public void UnreachableServerCallEndsInTheErrorActionOnly()
    {
        GameFixture.Start();
        Runner runner = new GameObject("runner").AddComponent<Runner>();
        int results = 0, errors = 0;
        // Over 12 game seconds the unreachable call must run its error action once and never its
        // result action.
        runner.StartCoroutine(NetWorkUtility.WWWCall("bonus/get", r => results++, () => errors++));
        EngineLoop.Run(12f);
        Assert.Equal(0, results);
        Assert.Equal(1, errors);
    }

    [Fact]
    public void AnEventIsHeardWhicheverBusRaisedIt()
    {
        GameFixture.Start();
        int citrus = 0, weleneto = 0;
        System.Action<MapVideoEvent> onCitrus = e => citrus++;
        System.Action<MapVideoEvent> onWeleneto = e => weleneto++;
        CitrusEventManager.instance.AddListener<MapVideoEvent>(onCitrus);
        WelnetoEventManager.instance.AddListener<MapVideoEvent>(onWeleneto);
        WelnetoEventManager.instance.Raise(new MapVideoEvent());
        CitrusEventManager.instance.Raise(new MapVideoEvent());
        CitrusEventManager.instance.RemoveListener<MapVideoEvent>(onCitrus);
        WelnetoEventManager.instance.RemoveListener<MapVideoEvent>(onWeleneto);
        CitrusEventManager.instance.Raise(new MapVideoEvent());
        // Each listener hears both raises, whichever bus raised them; after removal the third
        // raise reaches neither, so both counts stop at 2.
        Assert.Equal(2, citrus);
        Assert.Equal(2, weleneto);
    }

    [Fact]
    public void ScrollBarShowsPercentFractionOrNothing()
    {
        GameFixture.Start();
        GameObject bar = new GameObject("bar");
        bar.AddComponent<Scrollbar>();
        UIValueScrollBar view = bar.AddComponent<UIValueScrollBar>();
        GameObject label = new GameObject("label");
        label.transform.SetParent(bar.transform, false);
        Text text = label.AddComponent<Text>();
        view.text = label.transform;
        EngineLoop.Frame();

        view.Set(3, 4, UIValueScrollBar.TextType.Percent);
        // Size is value over maximum: 3 of 4 gives 0.75, shown as "75%".
        Assert.Equal(0.75f, view.scrollBar.size);
        Assert.Equal("75%", text.text);
        // The fraction shows the value cut to a whole number: 2.9 of 5 reads "2/5".
        view.Set(2.9, 5, UIValueScrollBar.TextType.Fraction);
        Assert.Equal("2/5", text.text);
        view.Set(1, 5, UIValueScrollBar.TextType.None);
        Assert.True(string.IsNullOrEmpty(text.text));
    }

    [Fact]
    public void TimerCallsBackAfterItsDelayOnly()
    {
        GameFixture.Start();
        Runner runner = new GameObject("runner").AddComponent<Runner>();
        int calls = 0;
        UnityTimer.Start(runner, 0.5f, () => calls++);
        // At 0.4 seconds the 0.5-second timer has not fired; after 0.2 more (0.6 in all) it has
        // fired exactly once.
        EngineLoop.Run(0.4f);
        Assert.Equal(0, calls);
        EngineLoop.Run(0.2f);
        Assert.Equal(1, calls);
    }
}
