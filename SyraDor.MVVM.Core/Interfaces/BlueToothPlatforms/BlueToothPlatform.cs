/*
 * Bluetooth connection contracts; the door variant adds open and close, and every call returns a
 * success flag.
 */
namespace SyraDor.MVVM.Core.Interfaces.BlueToothPlatforms
{
    public interface BlueToothPlatform
    {
        bool Connect(string identifier, string password);
        bool Disconnect();
    }

    public interface BlueToothDoorPlatform : BlueToothPlatform
    {
        bool Open();
        bool Close();
    }
}
