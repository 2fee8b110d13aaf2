/*
 * Key/value preference store with string and int setter overloads; only the int getter takes a
 * fallback value for a missing key.
 */
namespace ApprovalCenter
{
    public interface IAppSharedPreferences
    {
        string GetPreferenceInfoString(string key);
        int GetPreferenceInfoInt(string key,int defaultValue);
        void SetPreferenceInfo(string key, string value);
        void SetPreferenceInfo(string key, int value);
    }
}
