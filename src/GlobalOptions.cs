/*
 * Holds one shared dictionary of named option values, each boxed as object with an optional change
 * callback. LoadOption parses "key,value" lines into it and types each value as int, float or
 * string. AddOption creates or overwrites an entry and fires its callback. GetOption reads with a
 * cast and inserts the default when the key is missing.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityClassExtentions;

using ClassExtentions;

public class GlobalOptions : SingletonClass<GlobalOptions> {

    public string FileName;

    public int GiftIndex;

    public class GlobalOptionParam
    {
        public object value;
        public System.Action OnChange;
    }

    protected Dictionary<string, GlobalOptionParam> _option;
    /// <summary>
    /// Created on first access, so callers always get a dictionary.
    /// </summary>
    public Dictionary<string, GlobalOptionParam> option
    {

        get
        {
            if (_option == null)
            {
                _option = new Dictionary<string, GlobalOptionParam>();
            }

            return _option;
        }
    }

    public static bool LoadOption(string data)
    {
        try
        {
            string[] dataList = data.Split('\n');

            foreach(string op in dataList)
            {
                // Lines without a comma are skipped and fields past the second are ignored:
                // "a,b,c" stores "b" under "a".
                if (op.Contains(","))
                {
                    string[] keyvalue = op.Split(',');
                    {
                        if (keyvalue.Length >= 2)
                        {
                            string valueString = keyvalue[1];

                            float valueFloat;

                            int valueInt;

                            // Int is tried first, so an integer text like "3" is stored as
                            // int (as GetOption<int> reads "simulate") and "1.5" as float.
                            if (int.TryParse(valueString, out valueInt))
                            {
                                AddOption<int>(keyvalue[0], valueInt);
                            }
                            else if (float.TryParse(valueString, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out valueFloat))
                            {
                                AddOption<float>(keyvalue[0], valueFloat);
                            }
                            else
                            {
                                AddOption<string>(keyvalue[0], valueString);
                            }
                        }
                    }
                }
            }

            return true;

        }
        catch (System.Exception e) {
            // Any exception is logged and returned as false; entries added before it stay in
            // place.
            Debug.LogException(e);
            return false;
        }

    }

    public static void AddOption<T>(string key, T value, System.Action onChange = null)
    {

        if(!SingletonClass<GlobalOptions>.instance.option.ContainsKey(key))
        {
            GlobalOptionParam op = new GlobalOptionParam();

            SingletonClass<GlobalOptions>.instance.option.Add(key, op);
        }

        // Overwrites the value whatever its earlier type. onChange replaces the stored callback
        // only when given, and the stored callback runs on every call, including the first insert.
        SingletonClass<GlobalOptions>.instance.option[key].value = value;

        if(onChange != null)
        {
            SingletonClass<GlobalOptions>.instance.option[key].OnChange = onChange;
        }

        if(SingletonClass<GlobalOptions>.instance.option[key].OnChange != null)
        {
            SingletonClass<GlobalOptions>.instance.option[key].OnChange();
        }
    }

    public static T GetOption<T>(string key, T defaultValue = default(T), System.Action defaultOnChange = null)
    {
        
        if(SingletonClass<GlobalOptions>.instance.option.ContainsKey(key))
        {
            // The cast unboxes, so T must match the stored type exactly: a value loaded from "3"
            // is an int, and GetOption<float> on it throws InvalidCastException.
            return (T)SingletonClass<GlobalOptions>.instance.option[key].value;
        }
        else
        {
            //デフォルトにフラグを立てる
            AddOption<T>(key, defaultValue, defaultOnChange);

            // By now the default is stored, and defaultOnChange, if given, has already run once
            // through AddOption.
            return defaultValue;
        }

    }

    public static void AddOptionOnChange<T>(string key, System.Action onChange = null)
    {
        // Missing keys are ignored, and a null onChange clears the callback.
        if(SingletonClass<GlobalOptions>.instance.option.ContainsKey(key))
        {
            SingletonClass<GlobalOptions>.instance.option[key].OnChange = onChange;
        }
    }
}
