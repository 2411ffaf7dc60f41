/*
 * Abstracts closing the running application behind one parameterless method.
 */
namespace EmergencyAlert
{
    public interface ICloseApp
    {
        void CloseApplication();
    }
}
