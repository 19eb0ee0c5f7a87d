using System.Collections.Generic;
namespace GameDataEditor
{
    /// <summary>
    /// Typed view of one group record with an id, a value and a name, each persisted under
    /// "key_attribute".
    /// </summary>
    public class GDEGroupData : IGDEData
    {
        public GDEGroupData()
        {
            // With the empty key, saved entries would be named like "_name" until a load sets the
            // real key.
            _key = string.Empty;
        }
        
        public GDEGroupData( string key )
        {
            _key = key;
        }
        
        #region Key Constants
        private static string idKey = "id";
        private static string valueKey = "value";
        private static string nameKey = "name";
        #endregion
        
        #region Attributes
        private int _id;
        /// <summary>
        /// Set, or Get the the value of the attribute id in our DataStore. Will create a unique key by concatenating the attribute key to the main key.
        /// </summary>
        public int id
        {
            set
            {
                // Only a changed value is persisted. For strings, != compares content, so an equal
                // string skips the write.
                if( _id != value )
                {
                    _id = value;
                    // For a record keyed "g1" this writes the saved entry "g1_id".
                    GDEDataManager.SetInt( _key+"_"+idKey, _id );
                }
            }
            get
            {
                return _id;
            }
        }
        
        private int _value;
        /// <summary>
        /// Set, or Get the the value of the attribute value in our DataStore. Will create a unique key by concatenating the attribute key to the main key.
        /// </summary>
        public int value
        {
            set
            {
                if( _value != value )
                {
                    _value = value;
                    GDEDataManager.SetInt( _key+"_"+valueKey, _value );
                }
            }
            get
            {
                return _value;
            }
        }
        
        private string _name;
        /// <summary>
        /// Set, or Get the the value of the attribute name in our DataStore. Will create a unique key by concatenating the attribute key to the main key.
        /// </summary>
        public string name
        {
            set
            {
                if( _name != value )
                {
                    _name = value;
                    GDEDataManager.SetString( _key+"_"+nameKey, _name );
                }
            }
            get
            {
                return _name;
            }
        }
        #endregion //Attributes
        
        /// <summary>
        /// Load data for this key from a data dictionary 
        /// </summary>
        public override void LoadFromDict( string dataKey, Dictionary<string, object> dict )
        {
            // The key must be set before the saved-data lookups, which build their entry names
            // from it.
            _key = dataKey;
            // A null dictionary means only saved data is applied over the current fields.
            if( null == dict )
            {
                LoadFromSavedData( dataKey );
                return;
            }
            
            // These are the default values. Saved entries read right after can override each of
            // them.
            dict.TryGetInt(idKey, out _id);
            dict.TryGetInt(valueKey, out _value);
            dict.TryGetString(nameKey, out _name);
            
            LoadFromSavedData( dataKey );
        }
        
        /// <summary>
        /// Load from saved data 
        /// </summary>
        public override void LoadFromSavedData( string dataKey)
        {
            _key = dataKey;
            // Each field is its own fallback, so an attribute with no saved entry keeps its
            // present value.
            _id = GDEDataManager.GetInt( _key+"_"+idKey, _id);
            _value = GDEDataManager.GetInt( _key+"_"+valueKey, _value);
            _name = GDEDataManager.GetString( _key+"_"+nameKey, _name);
        }
        
        //==================ResetAttributes==================
        #region ResetAttributes
        
        /// <summary>
        /// Reset data for key id to its default value.
        /// </summary>
        public void Reset_id()
        {
            // Reset the stored entry, then refresh the field from the default dictionary to keep
            // the two in step.
            GDEDataManager.ResetToDefault( _key, idKey );
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            // dict is dereferenced here without the null check that LoadFromDict makes.
            dict.TryGetInt(idKey, out _id);
        }
        
        /// <summary>
        /// Reset data for key value to its default value.
        /// </summary>
        public void Reset_value()
        {
            GDEDataManager.ResetToDefault( _key, valueKey );
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(valueKey, out _value);
        }
        
        /// <summary>
        /// Reset data for key name to its default value.
        /// </summary>
        public void Reset_name()
        {
            GDEDataManager.ResetToDefault( _key, nameKey );
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(nameKey, out _name);
        }
        
        #endregion //ResetAttributes
        
        /// <summary>
        /// Reset all attributes to their default values
        /// </summary>
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault( _key, idKey );
            GDEDataManager.ResetToDefault( _key, valueKey );
            GDEDataManager.ResetToDefault( _key, nameKey );
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            // Reloading through LoadFromDict reads defaults and then any saved values that remain
            // after the resets.
            LoadFromDict( _key, dict );
        }
    }
}
