// Stand-in for Unity UI's Selectable, Button, Toggle, ToggleGroup, InputField and Scrollbar: the values and events through which the host's input reaches the game.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        bool mIsOn;
        ToggleGroup mGroup;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        // Setting a new value first turns the other toggles of the group off (when this one turns on),
        // then tells onValueChanged; setting the same value does nothing.
        public bool isOn
        {
            get { return mIsOn; }
            // Turning a grouped toggle off always works in this stub, unlike Unity, where a group
            // that does not allow switching off keeps the toggle on when no other toggle in the
            // group is on.
            set
            {
                if (mIsOn == value)
                {
                    return;
                }
                mIsOn = value;
                if (value && mGroup != null)
                {
                    mGroup.TurnOthersOff(this);
                }
                onValueChanged.Invoke(value);
            }
        }

        public ToggleGroup group
        {
            get { return mGroup; }
            set
            {
                if (mGroup != null)
                {
                    mGroup.mToggles.Remove(this);
                }
                mGroup = value;
                if (mGroup != null)
                {
                    mGroup.mToggles.Add(this);
                }
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> mToggles = new List<Toggle>();

        public bool AnyTogglesOn()
        {
            foreach (Toggle t in mToggles)
            {
                if (t != null && t.isOn)
                {
                    return true;
                }
            }
            return false;
        }

        internal void TurnOthersOff(Toggle on)
        {
            foreach (Toggle t in mToggles.ToArray())
            {
                if (t != on && t != null)
                {
                    t.isOn = false;
                }
            }
        }
    }

    public class InputField : Selectable
    {
        string mText = "";

        public string text
        {
            get { return mText; }
            set { mText = value ?? ""; }
        }
    }

    public class Scrollbar : Selectable
    {
        float mSize;

        // Kept within 0..1.
        public float size
        {
            get { return mSize; }
            set { mSize = Mathf.Clamp(value, 0f, 1f); }
        }
    }
}
