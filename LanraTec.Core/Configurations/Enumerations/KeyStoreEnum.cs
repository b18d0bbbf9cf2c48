/*
 * Enumerates five keys: Device, Trabalhador, Steps, Notification and Achievements.
 */
namespace LanraTec.Core.Configurations.Enumerations
{
    public enum KeyStoreEnum
    {
        Device,
        Trabalhador,
        Steps,
        Notification,
        Achievements
    }
}
