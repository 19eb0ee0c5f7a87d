using System.Collections.Generic;
using I2.Loc;

/// <summary>
/// Tutorial records.
/// </summary>
public class GameDataTutorial
{
    /// <summary>
    /// One step of a tutorial: the terms of its main text and its extra text, the button id or the
    /// delayed event id that ends it, and the name of the object lifted above the mask (or none).
    /// </summary>
    public class TutorialStep
    {
        public string Text;
        public string ExtraText;
        public int Button;
        public int Delay;
        public string Target;

        public TutorialStep(Dictionary<string, object> data)
        {
            Text = GameDataManager.ReadString(data, "text");
            ExtraText = GameDataManager.ReadString(data, "extraText");
            Button = GameDataManager.ReadInt(data, "btn");
            Delay = GameDataManager.ReadInt(data, "delay");
            Target = GameDataManager.ReadString(data, "target");
        }

        public string GetLocalizedText()
        {
            return ScriptLocalization.Get(Text);
        }

        public string GetLocalizedExtraText()
        {
            return ScriptLocalization.Get(ExtraText);
        }
    }
}
