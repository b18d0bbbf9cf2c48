/*
 * Reports a long-running task as notifications: a start, progress as current of max, and
 * completion with a file path.
 */
namespace SyraDor.MVVM.Core.Platforms
{
    public interface INotificationPlatform
    {
        void ShowStarted(string title, string message);
        void ShowProgress(string title, string message, int current, int max);
        void ShowCompleted(string title, string message, string filePath);
    }
}
