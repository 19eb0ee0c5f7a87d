using System.Collections.Generic;
namespace GameDataEditor
{
    /// <summary>
    /// Typed view of one item record with nine attributes: seven integers and two strings. Each is
    /// persisted under its own "key_attribute" entry.
    /// </summary>
    public class GDEItemData : IGDEData
    {
        public GDEItemData()
        {
            // An empty key makes setters write entries like "_rarity" until a load assigns the
            // real key.
            _key = string.Empty;
        }
        
        public GDEItemData( string key )
        {
            _key = key;
        }
        
        #region Key Constants
        /// <summary>
        /// These strings are used both as dictionary keys and as suffixes of saved entry names, so
        /// renaming one orphans data saved under the old name.
        /// </summary>
        private static string idKey = "id";
        private static string hiddenKey = "hidden";
        private static string typeKey = "type";
        private static string rarityKey = "rarity";
        private static string valueKey = "value";
        private static string sell_valueKey = "sell_value";
        private static string buy_valueKey = "buy_value";
        private static string iconKey = "icon";
        private static string desc1Key = "desc1";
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
                // Writes to the store happen only on change, so repeated assignment of the same
                // value costs nothing.
                if( _id != value )
                {
                    _id = value;
                    // For a record keyed "sword" this writes "sword_id". Each other attribute
                    // follows the same pattern with its own key.
                    GDEDataManager.SetInt( _key+"_"+idKey, _id );
                }
            }
            get
            {
                return _id;
            }
        }
        
        private int _hidden;
        /// <summary>
        /// Set, or Get the the value of the attribute hidden in our DataStore. Will create a unique key by concatenating the attribute key to the main key.
        /// </summary>
        public int hidden
        {
            set
            {
                if( _hidden != value )
                {
                    _hidden = value;
                    GDEDataManager.SetInt( _key+"_"+hiddenKey, _hidden );
                }
            }
            get
            {
                return _hidden;
            }
        }
        
        private int _type;
        /// <summary>
        /// Set, or Get the the value of the attribute type in our DataStore. Will create a unique key by concatenating the attribute key to the main key.
        /// </summary>
        public int type
        {
            set
            {
                if( _type != value )
                {
                    _type = value;
                    GDEDataManager.SetInt( _key+"_"+typeKey, _type );
                }
            }
            get
            {
                return _type;
            }
        }
        
        private int _rarity;
        /// <summary>
        /// Set, or Get the the value of the attribute rarity in our DataStore. Will create a unique key by concatenating the attribute key to the main key.
        /// </summary>
        public int rarity
        {
            set
            {
                if( _rarity != value )
                {
                    _rarity = value;
                    GDEDataManager.SetInt( _key+"_"+rarityKey, _rarity );
                }
            }
            get
            {
                return _rarity;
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
        
        private int _sell_value;
        /// <summary>
        /// Set, or Get the the value of the attribute sell_value in our DataStore. Will create a unique key by concatenating the attribute key to the main key.
        /// </summary>
        public int sell_value
        {
            set
            {
                if( _sell_value != value )
                {
                    _sell_value = value;
                    GDEDataManager.SetInt( _key+"_"+sell_valueKey, _sell_value );
                }
            }
            get
            {
                return _sell_value;
            }
        }
        
        private int _buy_value;
        /// <summary>
        /// Set, or Get the the value of the attribute buy_value in our DataStore. Will create a unique key by concatenating the attribute key to the main key.
        /// </summary>
        public int buy_value
        {
            set
            {
                if( _buy_value != value )
                {
                    _buy_value = value;
                    GDEDataManager.SetInt( _key+"_"+buy_valueKey, _buy_value );
                }
            }
            get
            {
                return _buy_value;
            }
        }
        
        private string _icon;
        /// <summary>
        /// Set, or Get the the value of the attribute icon in our DataStore. Will create a unique key by concatenating the attribute key to the main key.
        /// </summary>
        public string icon
        {
            set
            {
                // String comparison is by content. Setting an equal string, or null over null,
                // skips the save.
                if( _icon != value )
                {
                    _icon = value;
                    GDEDataManager.SetString( _key+"_"+iconKey, _icon );
                }
            }
            get
            {
                return _icon;
            }
        }
        
        private string _desc1;
        /// <summary>
        /// Set, or Get the the value of the attribute desc1 in our DataStore. Will create a unique key by concatenating the attribute key to the main key.
        /// </summary>
        public string desc1
        {
            set
            {
                if( _desc1 != value )
                {
                    _desc1 = value;
                    GDEDataManager.SetString( _key+"_"+desc1Key, _desc1 );
                }
            }
            get
            {
                return _desc1;
            }
        }
        #endregion //Attributes
        
        /// <summary>
        /// Load data for this key from a data dictionary 
        /// </summary>
        public override void LoadFromDict( string dataKey, Dictionary<string, object> dict )
        {
            // The key is assigned before anything else, because LoadFromSavedData builds every
            // entry name from it.
            _key = dataKey;
            // With no dictionary there are no defaults to read, so only saved values are applied
            // to the current fields.
            if( null == dict )
            {
                LoadFromSavedData( dataKey );
                return;
            }
            
            // Dictionary values act as defaults. The LoadFromSavedData call after them lets
            // persisted values override each field.
            dict.TryGetInt(idKey, out _id);
            dict.TryGetInt(hiddenKey, out _hidden);
            dict.TryGetInt(typeKey, out _type);
            dict.TryGetInt(rarityKey, out _rarity);
            dict.TryGetInt(valueKey, out _value);
            dict.TryGetInt(sell_valueKey, out _sell_value);
            dict.TryGetInt(buy_valueKey, out _buy_value);
            dict.TryGetString(iconKey, out _icon);
            dict.TryGetString(desc1Key, out _desc1);
            
            LoadFromSavedData( dataKey );
        }
        
        /// <summary>
        /// Load from saved data 
        /// </summary>
        public override void LoadFromSavedData( string dataKey)
        {
            _key = dataKey;
            // Each field passes itself as the fallback, so a missing saved entry keeps the default
            // just loaded.
            _id = GDEDataManager.GetInt( _key+"_"+idKey, _id);
            _hidden = GDEDataManager.GetInt( _key+"_"+hiddenKey, _hidden);
            _type = GDEDataManager.GetInt( _key+"_"+typeKey, _type);
            _rarity = GDEDataManager.GetInt( _key+"_"+rarityKey, _rarity);
            _value = GDEDataManager.GetInt( _key+"_"+valueKey, _value);
            _sell_value = GDEDataManager.GetInt( _key+"_"+sell_valueKey, _sell_value);
            _buy_value = GDEDataManager.GetInt( _key+"_"+buy_valueKey, _buy_value);
            _icon = GDEDataManager.GetString( _key+"_"+iconKey, _icon);
            _desc1 = GDEDataManager.GetString( _key+"_"+desc1Key, _desc1);
        }
        
        //==================ResetAttributes==================
        #region ResetAttributes
        
        /// <summary>
        /// Reset data for key id to its default value.
        /// </summary>
        public void Reset_id()
        {
            // The order matters: the persisted entry is reset first, then the field is reloaded
            // from the default dictionary so both agree.
            GDEDataManager.ResetToDefault( _key, idKey );
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            // dict is used without the null check that LoadFromDict performs.
            dict.TryGetInt(idKey, out _id);
        }
        
        /// <summary>
        /// Reset data for key hidden to its default value.
        /// </summary>
        public void Reset_hidden()
        {
            GDEDataManager.ResetToDefault( _key, hiddenKey );
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(hiddenKey, out _hidden);
        }
        
        /// <summary>
        /// Reset data for key type to its default value.
        /// </summary>
        public void Reset_type()
        {
            GDEDataManager.ResetToDefault( _key, typeKey );
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(typeKey, out _type);
        }
        
        /// <summary>
        /// Reset data for key rarity to its default value.
        /// </summary>
        public void Reset_rarity()
        {
            GDEDataManager.ResetToDefault( _key, rarityKey );
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(rarityKey, out _rarity);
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
        /// Reset data for key sell_value to its default value.
        /// </summary>
        public void Reset_sell_value()
        {
            GDEDataManager.ResetToDefault( _key, sell_valueKey );
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(sell_valueKey, out _sell_value);
        }
        
        /// <summary>
        /// Reset data for key buy_value to its default value.
        /// </summary>
        public void Reset_buy_value()
        {
            GDEDataManager.ResetToDefault( _key, buy_valueKey );
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(buy_valueKey, out _buy_value);
        }
        
        /// <summary>
        /// Reset data for key icon to its default value.
        /// </summary>
        public void Reset_icon()
        {
            GDEDataManager.ResetToDefault( _key, iconKey );
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(iconKey, out _icon);
        }
        
        /// <summary>
        /// Reset data for key desc1 to its default value.
        /// </summary>
        public void Reset_desc1()
        {
            GDEDataManager.ResetToDefault( _key, desc1Key );
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(desc1Key, out _desc1);
        }
        
        #endregion //ResetAttributes
        
        /// <summary>
        /// Reset all attributes to their default values
        /// </summary>
        public void ResetAll()
        {
            // All nine attributes are reset. Their order here differs from the declaration order,
            // but each reset targets one key on its own.
            GDEDataManager.ResetToDefault( _key, idKey );
            GDEDataManager.ResetToDefault( _key, hiddenKey );
            GDEDataManager.ResetToDefault( _key, iconKey );
            GDEDataManager.ResetToDefault( _key, typeKey );
            GDEDataManager.ResetToDefault( _key, rarityKey );
            GDEDataManager.ResetToDefault( _key, valueKey );
            GDEDataManager.ResetToDefault( _key, desc1Key );
            GDEDataManager.ResetToDefault( _key, sell_valueKey );
            GDEDataManager.ResetToDefault( _key, buy_valueKey );
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            // LoadFromDict reads defaults and then applies saved data, so the record ends with
            // whatever the resets left in the store.
            LoadFromDict( _key, dict );
        }
    }
}
