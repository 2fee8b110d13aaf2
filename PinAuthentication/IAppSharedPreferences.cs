/*
 * Platform key-value preference store with string and integer reads and writes; integer reads take
 * a fallback default.
 */
namespace PinAuthentication
{
    public interface IAppSharedPreferences
    {
        string GetPreferenceInfoString(string key);

        int GetPreferenceInfoInt(string key, int defaultValue);

        void SetPreferenceInfo(string key, string value);

        void SetPreferenceInfo(string key, int value);
    }
}
