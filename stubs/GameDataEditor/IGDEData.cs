// Stand-in for Game Data Editor's base of generated data classes.
using System.Collections.Generic;

namespace GameDataEditor
{
    public abstract class IGDEData
    {
        protected string _key;

        /// <summary>Takes the field values from a record (defaults), then from saved data.</summary>
        public abstract void LoadFromDict(string dataKey, Dictionary<string, object> dict);

        /// <summary>Takes the field values saved under "<dataKey>_<field>".</summary>
        public abstract void LoadFromSavedData(string dataKey);
    }
}
