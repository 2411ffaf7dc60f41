/*
 * Declares reading the current locale, overriding it with a language string, and setting it.
 */
namespace EmergencyAlert
{
    public interface ILocale
    {
        string GetCurrent();
        void OverideLocale(string lang);
        void SetLocale();
    }
}
