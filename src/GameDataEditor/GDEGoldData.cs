using System.Collections.Generic;
namespace GameDataEditor
{
    /// <summary>
    /// Typed view of one data record. Each attribute is stored in its own persisted entry, named by
    /// the record key, an underscore and the attribute key.
    /// </summary>
    public class GDEGoldData : IGDEData
    {
        public GDEGoldData()
        {
            // An empty key gives saved entries like "_id", so a real key should come through
            // LoadFromDict or LoadFromSavedData before any setter runs.
            _key = string.Empty;
        }
        
        public GDEGoldData( string key )
        {
            _key = key;
        }
        
        #region Key Constants
        private static string idKey = "id";
        private static string priceKey = "price";
        private static string goldKey = "gold";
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
                // A write is persisted only when the value changes, so assigning the same value
                // stores nothing.
                if( _id != value )
                {
                    _id = value;
                    // For a record keyed "pack1" this writes the saved entry "pack1_id".
                    GDEDataManager.SetInt( _key+"_"+idKey, _id );
                }
            }
            get
            {
                return _id;
            }
        }
        
        private int _price;
        /// <summary>
        /// Set, or Get the the value of the attribute price in our DataStore. Will create a unique key by concatenating the attribute key to the main key.
        /// </summary>
        public int price
        {
            set
            {
                if( _price != value )
                {
                    _price = value;
                    GDEDataManager.SetInt( _key+"_"+priceKey, _price );
                }
            }
            get
            {
                return _price;
            }
        }
        
        private int _gold;
        /// <summary>
        /// Set, or Get the the value of the attribute gold in our DataStore. Will create a unique key by concatenating the attribute key to the main key.
        /// </summary>
        public int gold
        {
            set
            {
                if( _gold != value )
                {
                    _gold = value;
                    GDEDataManager.SetInt( _key+"_"+goldKey, _gold );
                }
            }
            get
            {
                return _gold;
            }
        }
        #endregion //Attributes
        
        /// <summary>
        /// Load data for this key from a data dictionary 
        /// </summary>
        public override void LoadFromDict( string dataKey, Dictionary<string, object> dict )
        {
            // The key is taken first so the saved-data lookups below use this record's entry
            // names.
            _key = dataKey;
            // With no dictionary, fields keep their current values unless saved data overrides
            // them.
            if( null == dict )
            {
                LoadFromSavedData( dataKey );
                return;
            }
            
            // Dictionary values are the defaults. LoadFromSavedData then runs, so any saved value
            // wins over them.
            dict.TryGetInt(idKey, out _id);
            dict.TryGetInt(priceKey, out _price);
            dict.TryGetInt(goldKey, out _gold);
            
            LoadFromSavedData( dataKey );
        }
        
        /// <summary>
        /// Load from saved data 
        /// </summary>
        public override void LoadFromSavedData( string dataKey)
        {
            _key = dataKey;
            // The current field is passed as the fallback, so a missing saved entry leaves the
            // value from the dictionary or the earlier state.
            _id = GDEDataManager.GetInt( _key+"_"+idKey, _id);
            _price = GDEDataManager.GetInt( _key+"_"+priceKey, _price);
            _gold = GDEDataManager.GetInt( _key+"_"+goldKey, _gold);
        }
        
        //==================ResetAttributes==================
        #region ResetAttributes
        
        /// <summary>
        /// Reset data for key id to its default value.
        /// </summary>
        public void Reset_id()
        {
            // The stored entry is reset first and the default is then read back, so the field
            // matches what was persisted.
            GDEDataManager.ResetToDefault( _key, idKey );
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            // dict is used with no null check here, unlike LoadFromDict.
            dict.TryGetInt(idKey, out _id);
        }
        
        /// <summary>
        /// Reset data for key price to its default value.
        /// </summary>
        public void Reset_price()
        {
            GDEDataManager.ResetToDefault( _key, priceKey );
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(priceKey, out _price);
        }
        
        /// <summary>
        /// Reset data for key gold to its default value.
        /// </summary>
        public void Reset_gold()
        {
            GDEDataManager.ResetToDefault( _key, goldKey );
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(goldKey, out _gold);
        }
        
        #endregion //ResetAttributes
        
        /// <summary>
        /// Reset all attributes to their default values
        /// </summary>
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault( _key, idKey );
            GDEDataManager.ResetToDefault( _key, priceKey );
            GDEDataManager.ResetToDefault( _key, goldKey );
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            // LoadFromDict also applies saved data, so whatever ResetToDefault left stored takes
            // precedence over the dictionary.
            LoadFromDict( _key, dict );
        }
    }
}
