/*
 * Device services the shared core reaches through this interface: version, messaging, opening
 * files and URLs, and EULA display.
 */
namespace SyraDor.MVVM.Core.Platforms
{
    public interface IDevicePlatform
    {
        string GetVersion();
        void OpenWhatsApp(string phoneNumber, string message = null);
        void OpenFile(string path);
        void ShowEULA(string title, string message, string EulaVersion);
        void OpenURL(string url);
    }
}
