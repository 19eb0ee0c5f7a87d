using System.Collections.Generic;
using I2.Loc;

/// <summary>
/// Tutorial records.
/// </summary>
public class GameDataTutorial
{
    /// <summary>
    /// One step of a tutorial: the terms of its main text and its extra text.
    /// </summary>
    public class TutorialStep
    {
        public string Text;
        public string ExtraText;

        public TutorialStep(Dictionary<string, object> data)
        {
            Text = GameDataManager.ReadString(data, "text");
            ExtraText = GameDataManager.ReadString(data, "extraText");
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
