/*
 * Implements MvvmCross's view presenter over the console. Show and Close keep a stack of view
 * models, and Run feeds each input line to Execute, which acts on the top one. Dotted paths with
 * optional [n] indexes are resolved by reflection through Locate and ValueAt. Print lists readable
 * properties, then command names. Run must be called after the app start has shown its first view
 * model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LanraTec.ConsoleHost
{
    /// <summary>
    /// The views' part: prints each view model shown and drives the one on top from standard input, a line at a
    /// time: "Path = value" sets a property, "CommandName [Path]" executes a command with the value at Path,
    /// "back" closes the view model shown, an empty line prints it again, "quit" ends.
    /// </summary>
    public class ConsolePresenter : IMvxViewPresenter
    {
        /// <summary>
        /// Used as a stack: Top is the last entry, and Close can remove an entry from any position.
        /// </summary>
        private readonly List<IMvxViewModel> _shown = new List<IMvxViewModel>();
        /// <summary>
        /// Replaced at the start of each line and completed by Show. Execute uses it to tell
        /// whether that line led to a new view model.
        /// </summary>
        private TaskCompletionSource<bool> _nextShow = new TaskCompletionSource<bool>();

        private IMvxViewModel Top => _shown.LastOrDefault();

        public Task<bool> Show(IMvxViewModel viewModel)
        {
            _shown.Add(viewModel);
            Print(viewModel);
            viewModel.ViewAppeared();
            // TrySetResult does not fail when several Shows happen during one line.
            _nextShow.TrySetResult(true);
            return Task.FromResult(true);
        }

        public Task<bool> Close(IMvxViewModel viewModel)
        {
            _shown.Remove(viewModel);
            return Task.FromResult(true);
        }

        public async Task Run()
        {
            string line;
            // A null from ReadLine at the end of input ends the loop, just as quit does.
            while ((line = Console.ReadLine()?.Trim()) != null && line != "quit")
            {
                try
                {
                    await Execute(line);
                }
                catch (Exception ex)
                {
                    // GetBaseException unwraps reflection's TargetInvocationException, so the real
                    // cause is printed and the loop goes on.
                    Console.WriteLine($"! {ex.GetBaseException().Message}");
                }
            }
        }

        private async Task Execute(string line)
        {
            _nextShow = new TaskCompletionSource<bool>();
            var top = Top;
            // Matches left sides such as StepsHistory[0].Steps = 5.
            var assignment = Regex.Match(line, @"^([\w.\[\]]+)\s*=\s*(.*)$");

            if (line == "back")
            {
                await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Close(top);
            }
            else if (assignment.Success)
            {
                var (target, property) = Locate(top, assignment.Groups[1].Value, out var index);
                if (index.HasValue)
                    ((IList)property.GetValue(target))[index.Value] = ConvertTo(assignment.Groups[2].Value, property.PropertyType.GetGenericArguments().Single());
                else
                    property.SetValue(target, ConvertTo(assignment.Groups[2].Value, property.PropertyType));
            }
            else if (line.Length > 0)
            {
                // Splits into at most two parts: "ShowIntraDayCommand StepsHistory[0]" gives the
                // command path and the argument path.
                var parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                var command = ValueAt(top, parts[0]) as ICommand ?? throw new ArgumentException($"{parts[0]} não é um comando");
                var argument = parts.Length > 1 ? ValueAt(top, parts[1]) : null;
                if (!command.CanExecute(argument))
                {
                    Console.WriteLine($"! {parts[0]} indisponível agora");
                    return;
                }
                // An ExecuteAsync with one parameter is found by reflection so its Task can be
                // awaited. Other commands run through ICommand.Execute without waiting.
                var running = command.GetType().GetMethods().FirstOrDefault(m => m.Name == "ExecuteAsync" && m.GetParameters().Length == 1)
                    ?.Invoke(command, new[] { argument }) as Task;
                if (running == null)
                    command.Execute(argument);
                else if (await Task.WhenAny(running, _nextShow.Task) == running)
                    await running;
            }

            // Show already printed any new view model, so this reprints only when nothing was
            // shown. An empty line always ends up here.
            if (!_nextShow.Task.IsCompleted && Top != null)
                Print(Top);
        }

        /// <summary>
        /// Reads the value a path names, indexing into the list when the last segment ends in [n].
        /// </summary>
        private static object ValueAt(object root, string path)
        {
            var (target, property) = Locate(root, path, out var index);
            var value = property == null ? target : property.GetValue(target);
            return index.HasValue ? ((IList)value)[index.Value] : value;
        }

        /// <summary>
        /// Each segment after the first steps into the previous property's value, indexed when
        /// needed, before the next property is looked up. "StepsHistory[2].Steps" returns
        /// StepsHistory[2] with the Steps property and a null index.
        /// </summary>
        private static (object, PropertyInfo) Locate(object root, string path, out int? index)
        {
            object target = root;
            PropertyInfo property = null;
            index = null;
            foreach (var segment in path.Split('.'))
            {
                if (property != null)
                    target = index.HasValue ? ((IList)property.GetValue(target))[index.Value] : property.GetValue(target);
                // A segment that does not match leaves Groups[1] empty, so GetProperty finds
                // nothing and the error names the segment.
                var match = Regex.Match(segment, @"^(\w+)(?:\[(\d+)\])?$");
                property = target.GetType().GetProperty(match.Groups[1].Value) ?? throw new ArgumentException($"{segment} não existe em {target.GetType().Name}");
                index = match.Groups[2].Success ? int.Parse(match.Groups[2].Value) : (int?)null;
            }
            return (target, property);
        }

        private static object ConvertTo(string text, Type type)
        {
            // int? becomes int, but empty text still fails in ChangeType instead of giving null.
            // Numbers parse with the invariant culture, so "1.5" uses a point.
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(DateTime))
                return DateTime.ParseExact(text, new[] { "dd/MM/yyyy", "dd/MM/yyyy HH:mm" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Enumerables other than strings print one item per line with the index that paths use.
        /// Commands are collected and listed last.
        /// </summary>
        private static void Print(object viewModel)
        {
            Console.WriteLine($"== {viewModel.GetType().Name}");
            var commands = new List<string>();
            foreach (var property in Readable(viewModel))
            {
                if (typeof(ICommand).IsAssignableFrom(property.PropertyType))
                {
                    commands.Add(property.Name);
                    continue;
                }
                var value = TryGet(property, viewModel);
                if (value is IEnumerable list && !(value is string))
                {
                    Console.WriteLine($"   {property.Name}:");
                    var i = 0;
                    foreach (var item in list)
                        Console.WriteLine($"     [{i++}] {Describe(item, 2)}");
                }
                else
                {
                    Console.WriteLine($"   {property.Name} = {Describe(value, 2)}");
                }
            }
            Console.WriteLine($"   comandos: {string.Join(", ", commands)}");
        }

        /// <summary>
        /// Skips indexers, delegate-typed properties such as the achievement Actions, and
        /// NavigationService.
        /// </summary>
        private static IEnumerable<PropertyInfo> Readable(object value)
            => value.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0
                && !typeof(Delegate).IsAssignableFrom(p.PropertyType) && p.Name != "NavigationService");

        /// <summary>
        /// A getter that throws shows as null, which Describe prints as "-".
        /// </summary>
        private static object TryGet(PropertyInfo property, object target)
        {
            try
            {
                return property.GetValue(target);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Print passes 2, so nested objects expand two levels and then show only their type name.
        /// Nested enumerables always show only their type name.
        /// </summary>
        private static string Describe(object value, int depth)
        {
            var type = value?.GetType();
            if (value is DateTime date)
                return date.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture);
            if (value == null || type.IsPrimitive || type.IsEnum || value is string || value is Guid || value is decimal)
                return value == null ? "-" : Convert.ToString(value, CultureInfo.InvariantCulture);
            if (depth == 0 || value is IEnumerable)
                return type.Name;
            return "{" + string.Join(", ", Readable(value).Where(p => !typeof(ICommand).IsAssignableFrom(p.PropertyType))
                .Select(p => $"{p.Name}={Describe(TryGet(p, value), depth - 1)}")) + "}";
        }
    }
}
