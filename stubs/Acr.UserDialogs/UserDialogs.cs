// Stand-in for Acr.UserDialogs: the dialogs that the project calls, on the console. Alerts are printed;
// confirm, prompt and date prompt read their answer from standard input.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum InputType
    {
        Default,
        Number
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Value = text;
        }

        public bool Ok { get; }
        public string Value { get; }
    }

    public class DatePromptResult
    {
        public DatePromptResult(bool ok, DateTime selectedDate)
        {
            Ok = ok;
            SelectedDate = selectedDate;
        }

        public bool Ok { get; }
        public DateTime SelectedDate { get; }
    }

    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null);
        Task<DatePromptResult> DatePromptAsync(string title = null, DateTime? selectedDate = null, CancellationToken? cancelToken = null);
        void ShowLoading(string title = null);
        void HideLoading();
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new ConsoleUserDialogs();
    }

    public class ConsoleUserDialogs : IUserDialogs
    {
        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            Console.WriteLine($"[{title ?? "Alerta"}] {message}");
            // Gives null, where Acr.UserDialogs gives an IDisposable that closes the alert; okText
            // is ignored.
            return null;
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            Alert(message, title, okText);
            return Task.CompletedTask;
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            var answer = Ask($"[{title}] {message} (s/n)");
            return Task.FromResult(answer != null && answer.Trim().StartsWith("s", StringComparison.OrdinalIgnoreCase));
        }

        public Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null)
        {
            // The placeholder, inputType and cancelToken are ignored, and Ok depends only on
            // whether the typed answer is blank, not on an OK or cancel button as in
            // Acr.UserDialogs.
            var answer = Ask($"{message} (vazio cancela)");
            return Task.FromResult(new PromptResult(!string.IsNullOrWhiteSpace(answer), answer?.Trim()));
        }

        public Task<DatePromptResult> DatePromptAsync(string title = null, DateTime? selectedDate = null, CancellationToken? cancelToken = null)
        {
            var answer = Ask($"{title} (dd/MM/yyyy, vazio cancela)");
            var ok = DateTime.TryParseExact(answer?.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date);
            return Task.FromResult(new DatePromptResult(ok, ok ? date : selectedDate ?? default));
        }

        public void ShowLoading(string title = null) => Console.WriteLine(title ?? "Carregando...");

        /// <summary>
        /// Does nothing, because ShowLoading only prints a line; Acr.UserDialogs hides its loading
        /// dialog here.
        /// </summary>
        public void HideLoading() { }

        private static string Ask(string question)
        {
            Console.WriteLine(question);
            Console.Write("> ");
            return Console.ReadLine();
        }
    }
}
