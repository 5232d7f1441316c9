/*
 * Stores and reads single values under string keys in one private Android preferences file, so the
 * values last across app restarts. Each save method opens the file, puts one value through an
 * editor and commits it before returning. Each read method opens the same file and returns the
 * stored value, or a fixed default when the key is absent. Every method takes the activity only to
 * reach its preferences, so there is no shared state beyond the file itself, and calls may come in
 * any order.
 */
using Android.App;
using Android.Content;
using Android.Support.V7.App;
using System.Collections.Generic;

namespace KeyValueManagerInAndroid
{
    /// <summary>
    /// Every overload uses the same file name, so a value saved through one activity type can be
    /// read back through the other, as long as the key is read with the matching type.
    /// </summary>
    public static class KeyValueManager
    {
        /// <summary>
        /// Save Application Data - a string value
        /// </summary>
        public static void SaveData(string key, string value, AppCompatActivity activity)
        {
            // The name must match the one used by the getters below, or the values land in a
            // different file and reads fall back to their defaults.
            var prefs = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private); //set the preferences file name
            var prefeditor = prefs.Edit();
            prefeditor.PutString(key, value);
            // Commit writes the change to storage before returning; its success flag is not
            // checked, so a failed write goes unnoticed by the caller.
            prefeditor.Commit();
        }
        public static void SaveData(string key, bool value, AppCompatActivity activity)
        {
            var prefs = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private); //set the preferences file name
            var prefeditor = prefs.Edit();
            prefeditor.PutBoolean(key, value);
            prefeditor.Commit();

        }
        public static void SaveData(string key, int value, AppCompatActivity activity)
        {
            var prefs = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private); //set the preferences file name
            var prefeditor = prefs.Edit();
            prefeditor.PutInt(key, value);
            prefeditor.Commit();
        }
        /// <summary>
        /// Save Application Data - a set of strings
        /// </summary>
        public static void SaveData(string key, List<string> value, AppCompatActivity activity)
        {
            var prefs = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private); //set the preferences file name
            var prefeditor = prefs.Edit();
            // The values are stored as a set, so duplicate strings collapse into one and the list
            // order is not kept; reading back ["a","b","a"] gives a set holding "a" and "b" in any
            // order.
            prefeditor.PutStringSet(key, value);
            prefeditor.Commit();
        }
        public static void SaveData(string key, float value, AppCompatActivity activity)
        {
            var prefs = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private); //set the preferences file name
            var prefeditor = prefs.Edit();
            prefeditor.PutFloat(key, value);
            prefeditor.Commit();
        }
        public static void SaveData(string key, long value, AppCompatActivity activity)
        {
            var prefs = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private); //set the preferences file name
            var prefeditor = prefs.Edit();
            prefeditor.PutLong(key, value);
            prefeditor.Commit();
        }

        /// <summary>
        /// AppCompatActivity derives from Activity, so an AppCompatActivity argument binds to the
        /// more specific overloads above, while any other activity lands here; both paths write the
        /// same file.
        /// </summary>
        public static void SaveData(string key, string value, Activity activity)
        {
            var prefs = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private); //set the preferences file name
            var prefeditor = prefs.Edit();
            prefeditor.PutString(key, value);
            prefeditor.Commit();

        }
        public static void SaveData(string key, bool value, Activity activity)
        {
            var prefs = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private); //set the preferences file name
            var prefeditor = prefs.Edit();
            prefeditor.PutBoolean(key, value);
            prefeditor.Commit();


        }
        public static void SaveData(string key, int value, Activity activity)
        {
            var prefs = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private); //set the preferences file name
            var prefeditor = prefs.Edit();
            prefeditor.PutInt(key, value);
            prefeditor.Commit();

        }
        /// <summary>
        /// Save Application Data - a set of strings
        /// </summary>
        public static void SaveData(string key, ICollection<string> value, Activity activity)
        {
            var prefs = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private); //set the preferences file name
            var prefeditor = prefs.Edit();
            // This overload accepts any string collection, not just a List, and stores it as a set
            // just as the List overload does.
            prefeditor.PutStringSet(key, value);
            prefeditor.Commit();
        }
        public static void SaveData(string key, float value, Activity activity)
        {
            var prefs = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private); //set the preferences file name
            var prefeditor = prefs.Edit();
            prefeditor.PutFloat(key, value);
            prefeditor.Commit();


        }
        public static void SaveData(string key, long value, Activity activity)
        {
            var prefs = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private); //set the preferences file name
            var prefeditor = prefs.Edit();
            prefeditor.PutLong(key, value);
            prefeditor.Commit();

        }


        /// <summary>
        /// Get Application Data - a string value, empty if missing
        /// </summary>
        public static string GetString(string key, AppCompatActivity activity)
        {
            var pref = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private);
            // An absent key yields an empty string, so an empty saved value and a missing key look
            // the same to the caller.
            var returnValue = pref.GetString(key, "");

            return returnValue;
        }
        public static bool GetBool(string key, AppCompatActivity activity)
        {
            var pref = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private);
            // A missing key reads as false, which cannot be told apart from a stored false.
            var returnValue = pref.GetBoolean(key, false);

            return returnValue;

        }
        public static int GetInt(string key, AppCompatActivity activity)
        {
            var pref = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private);
            // The default of -1 means a stored -1 is indistinguishable from an absent key; if the
            // key holds another type, such as a string, Android throws instead of returning -1.
            int returnValue = pref.GetInt(key, -1);

            return returnValue;

        }
        /// <summary>
        /// Get Application Data - a float value, -1 if missing
        /// </summary>
        public static float GetFloat(string key, AppCompatActivity activity)
        {
            var pref = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private);
            // The int literal -1 converts to the float default -1.0f, with the same clash for a
            // saved -1.
            var returnValue = pref.GetFloat(key, -1);

            return returnValue;
        }
        public static long GetLong(string key, AppCompatActivity activity)
        {
            var pref = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private);
            // The long default is also -1, matching GetInt, so callers can test one sentinel for
            // both.
            var returnValue = pref.GetLong(key, -1);

            return returnValue;
        }
        public static ICollection<string> GetList(string key, AppCompatActivity activity)
        {
            // A fresh empty list is built on every call and returned when nothing is stored, so a
            // caller who changes it affects no other call.
            List<string> defaultValue = new List<string>();

            var pref = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private);
            // When the key exists, the returned collection is the one held by the preferences
            // rather than the default list, so its order follows the set and not the order in
            // which it was saved.
            ICollection<string> returnValue = pref.GetStringSet(key, defaultValue);

            return returnValue;
        }

        public static string GetString(string key, Activity activity)
        {
            var pref = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private);
            // Behaves like the AppCompatActivity overload: an absent key gives an empty string.
            var returnValue = pref.GetString(key, "");

            return returnValue;
        }
        public static bool GetBool(string key, Activity activity)
        {
            var pref = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private);
            var returnValue = pref.GetBoolean(key, false);

            return returnValue;


        }
        public static int GetInt(string key, Activity activity)
        {
            var pref = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private);
            // As with the other GetInt, -1 means either missing or a saved -1.
            int returnValue = pref.GetInt(key, -1);

            return returnValue;

        }
        /// <summary>
        /// Get Application Data - a float value, -1 if missing
        /// </summary>
        public static float GetFloat(string key, Activity activity)
        {
            var pref = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private);
            // A float saved as 2.5f comes back as 2.5f, and a missing key returns -1.0f.
            var returnValue = pref.GetFloat(key, -1);

            return returnValue;
        }
        public static long GetLong(string key, Activity activity)
        {
            var pref = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private);
            // The result is -1 when the key is absent; a value saved with the int SaveData cannot
            // be read here, because ints and longs are stored as different types.
            var returnValue = pref.GetLong(key, -1);

            return returnValue;
        }
        public static ICollection<string> GetList(string key, Activity activity)
        {
            List<string> defaultValue = new List<string>();

            var pref = activity.GetSharedPreferences("PreferencesManager", FileCreationMode.Private);
            // Returns the stored set, or the new empty list when nothing is saved, so callers
            // never receive null for a missing key.
            ICollection<string> returnValue = pref.GetStringSet(key, defaultValue);

            return returnValue;
        }
    }
}
