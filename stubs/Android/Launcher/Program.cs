// Stand-in for the Android host (the OS and the phone's screen): starts the Droid head's main
// activity as Android would, prints the page on top, toasts and alerts, and turns commands read
// from standard input into the user's taps and typing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Platform.Android;

namespace GradskoOko.Launcher
{
    internal static class Program
    {
        private const string Help = "commands: tap N | type N text | pick N index | date N yyyy-MM-dd | refresh N | map LAT LON | back | show | quit";
        private static readonly object _printGate = new object();
        private static readonly SemaphoreSlim _alertGate = new SemaphoreSlim(1);
        private static readonly List<object> _targets = new List<object>();
        private static readonly List<(ItemsView Owner, View View)> _itemViews = new List<(ItemsView, View)>();
        private static volatile TaskCompletionSource<string> _alertAnswer;
        private static volatile bool _printPending;
        private static Activity _activity;
        private static string _lastPrint;

        private sealed class Item
        {
            public Element Owner;
            public object Data;
            public int Index;
            public Cell Cell;
        }

        private static int Main()
        {
            var droid = Assembly.Load("GradskoOko.Droid");
            var type = droid.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            if (type == null)
            {
                Console.Error.WriteLine("No [Activity(MainLauncher = true)] in GradskoOko.Droid.");
                return 1;
            }
            ToastHost.ToastShown += text => Say($"TOAST: {text}");
            // Started activities are only printed; Android would open the settings or other screen
            // over the app.
            Android.Content.Context.ActivityStarted += intent => Say($"INTENT: {intent.Action}");
            FormsAppCompatActivity.AlertHandler = Alert;
            FormsAppCompatActivity.PageChanged += _ =>
            {
                _printPending = true;
                Task.Run(() => Settle(false));
            };
            Say(Help);
            MainLoop.Invoke(() =>
            {
                _activity = (Activity)Activator.CreateInstance(type);
                _activity.Finished += (s, e) =>
                {
                    Say("APP CLOSED");
                    // Finishing the activity ends the whole process here; on Android, finishing an
                    // activity does not by itself end the process.
                    Environment.Exit(0);
                };
                // Android passes null as the saved state on a first start, but here the activity
                // gets an empty Bundle.
                _activity.PerformCreate(new Bundle());
            });
            Settle(false);
            // Like a screen, shows what loads later too (a list after its request).
            new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(500);
                    Settle(true);
                }
            }) { IsBackground = true }.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var alert = _alertAnswer;
                if (alert != null)
                {
                    _alertAnswer = null;
                    alert.SetResult(line);
                    continue;
                }
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                if (words[0] == "quit")
                {
                    break;
                }
                try
                {
                    MainLoop.Invoke(() => Run(words));
                }
                catch (Exception e)
                {
                    Say($"ERROR: {e.Message}");
                }
                Settle(true);
            }
            return 0;
        }

        private static void Say(string text) => Console.WriteLine(text);

        /// Waits for the app to settle, then prints the page on top if it changed: after a
        /// navigation, or after a command when what shows differs from the last print.
        private static void Settle(bool afterCommand)
        {
            MainLoop.WaitIdle(TimeSpan.FromSeconds(5));
            lock (_printGate)
            {
                if (_printPending || afterCommand)
                {
                    var text = MainLoop.Invoke(Render);
                    if (_printPending || text != _lastPrint)
                    {
                        Say(_lastPrint = text);
                    }
                    _printPending = false;
                }
            }
        }

        private static bool Alert(AlertArguments args)
        {
            _alertGate.Wait();
            try
            {
                var answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
                _alertAnswer = answer;
                var buttons = args.Accept == null ? args.Cancel : $"{args.Accept}/{args.Cancel}";
                Say($"ALERT: {args.Title} | {args.Message} [{buttons}]");
                // Any reply other than y or yes picks the cancel button, and a one-button alert
                // always gives false; on Android the user taps the button itself.
                var text = answer.Task.Result.Trim().ToLowerInvariant();
                return args.Accept != null && (text == "y" || text == "yes");
            }
            finally
            {
                _alertGate.Release();
            }
        }

        private static void Run(string[] words)
        {
            var page = FormsAppCompatActivity.TopPage;
            object Target() => int.TryParse(words.ElementAtOrDefault(1), out var n) && n >= 1 && n <= _targets.Count
                ? _targets[n - 1]
                : throw new ArgumentException($"no element {words.ElementAtOrDefault(1)}");
            switch (words[0])
            {
                case "show":
                    Say(_lastPrint = Render());
                    break;
                case "tap":
                    Tap(Target());
                    break;
                case "type" when Target() is InputView input:
                    input.Text = string.Join(" ", words.Skip(2));
                    break;
                case "pick" when Target() is Picker picker:
                    picker.SelectedIndex = int.Parse(words[2]);
                    break;
                case "date" when Target() is DatePicker datePicker:
                    datePicker.Date = DateTime.ParseExact(words[2], "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    break;
                case "refresh" when Target() is RefreshView refreshView:
                    ((IElementController)refreshView).SetValueFromRenderer(RefreshView.IsRefreshingProperty, true);
                    break;
                case "refresh" when Target() is ListView listView:
                    listView.BeginRefresh();
                    break;
                case "map":
                    var map = ((IElementController)page).Descendants().OfType<Map>().FirstOrDefault() ?? throw new ArgumentException("no map on the page");
                    map.SendMapClicked(new Position(double.Parse(words[1], CultureInfo.InvariantCulture), double.Parse(words[2], CultureInfo.InvariantCulture)));
                    break;
                case "back":
                    var app = Xamarin.Forms.Application.Current;
                    var modal = app.NavigationProxy.ModalStack.LastOrDefault();
                    if (!(modal ?? app.MainPage).SendBackButtonPressed())
                    {
                        if (modal != null)
                        {
                            app.MainPage.Navigation.PopModalAsync();
                        }
                        else
                        {
                            _activity.Finish();
                        }
                    }
                    break;
                default:
                    Say(words.Length > 1 && words[0] is "type" or "pick" or "date" or "refresh" ? $"ERROR: element {words[1]} takes no {words[0]}" : Help);
                    break;
            }
        }

        private static void Tap(object target)
        {
            // Android ignores a tap on a disabled view without any message; here it is reported as
            // an error.
            if (target is VisualElement { IsEnabled: false })
            {
                Say("ERROR: that element is disabled");
                return;
            }
            switch (target)
            {
                // Only Clicked is raised here, whereas on Android a touch also raises Pressed and
                // Released.
                case IButtonController button:
                    button.SendClicked();
                    break;
                case CheckBox checkBox:
                    checkBox.IsChecked = !checkBox.IsChecked;
                    break;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case Item { Owner: ListView listView } item:
                    listView.NotifyRowTapped(item.Index, item.Cell);
                    break;
                case Item { Owner: SelectableItemsView view } item when view.SelectionMode == SelectionMode.Multiple:
                    var selected = view.SelectedItems.ToList();
                    if (!selected.Remove(item.Data))
                    {
                        selected.Add(item.Data);
                    }
                    view.UpdateSelectedItems(selected);
                    break;
                case Item { Owner: SelectableItemsView view } item:
                    view.SelectedItem = item.Data;
                    break;
                // Only the first tap recognizer fires, whatever its NumberOfTapsRequired is; on
                // Android each recognizer fires only after its own count of taps.
                case View view when Tapper(view) is TapGestureRecognizer tap:
                    tap.SendTapped(view);
                    break;
                default:
                    Say("ERROR: that element takes no tap");
                    break;
            }
        }

        private static TapGestureRecognizer Tapper(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();

        /// The page as text: its type and title, then what shows on it in order, the elements the
        /// user can work numbered for the commands.
        private static string Render()
        {
            _targets.Clear();
            foreach (var (owner, view) in _itemViews)
            {
                owner.RemoveLogicalChild(view);
            }
            _itemViews.Clear();
            var page = FormsAppCompatActivity.TopPage;
            if (page == null)
            {
                return "=== (no page)";
            }
            var text = new StringBuilder($"=== {page.GetType().Name}{(string.IsNullOrEmpty(page.Title) ? "" : $" \"{page.Title}\"")}\n");
            Walk(page, text, "  ", false);
            return text.ToString().TrimEnd();
        }

        private static void Walk(Element element, StringBuilder text, string indent, bool inTap)
        {
            if (element is VisualElement { IsVisible: false })
            {
                return;
            }
            switch (element)
            {
                case Label label when !inTap && Tapper(label) == null && !string.IsNullOrWhiteSpace(Text(label)):
                    text.AppendLine($"{indent}{Text(label)}");
                    break;
                case Entry or Editor:
                    var input = (InputView)element;
                    var value = element is Entry { IsPassword: true } ? new string('*', input.Text?.Length ?? 0) : input.Text;
                    text.AppendLine($"{indent}{Number(element)} {element.GetType().Name} ({input.Placeholder}): {value}");
                    break;
                case Button button:
                    text.AppendLine($"{indent}{Number(button)} button: {button.Text}{Disabled(button)}");
                    break;
                case ImageButton imageButton:
                    text.AppendLine($"{indent}{Number(imageButton)} image button: {Source(imageButton.Source)}{Disabled(imageButton)}");
                    break;
                case Picker picker:
                    var items = string.Join(" | ", picker.Items.Select((item, i) => $"{i}={item}"));
                    text.AppendLine($"{indent}{Number(picker)} picker ({picker.Title}): {picker.Items.ElementAtOrDefault(picker.SelectedIndex)}  [{items}]");
                    break;
                case DatePicker datePicker:
                    text.AppendLine($"{indent}{Number(datePicker)} date: {datePicker.Date:yyyy-MM-dd}");
                    break;
                case CheckBox checkBox:
                    text.AppendLine($"{indent}{Number(checkBox)} [{(checkBox.IsChecked ? "x" : " ")}] check box");
                    break;
                case Switch toggle:
                    text.AppendLine($"{indent}{Number(toggle)} switch: {(toggle.IsToggled ? "on" : "off")}");
                    break;
                case ActivityIndicator { IsRunning: true }:
                    text.AppendLine($"{indent}(busy)");
                    break;
                case Map map:
                    text.AppendLine($"{indent}map ({map.Pins.Count} pins, {map.MapElements.Count} shapes)");
                    break;
                case RefreshView refreshView:
                    text.AppendLine($"{indent}{Number(refreshView)} refresh{(refreshView.IsRefreshing ? " (refreshing)" : "")}");
                    break;
                case Image image when Tapper(image) != null:
                    text.AppendLine($"{indent}{Number(image)} image: {Source(image.Source)}");
                    break;
                case View view when Tapper(view) != null:
                    var labels = Enumerable.Prepend(((IElementController)view).Descendants(), view).OfType<Label>().Where(l => Shown(l, view)).Select(Text);
                    text.AppendLine($"{indent}{Number(view)} tap: {string.Join(" · ", labels.Where(l => !string.IsNullOrWhiteSpace(l)))}");
                    inTap = true;
                    break;
            }
            if (element is ListView listView)
            {
                var cells = ((ITemplatedItemsView<Cell>)listView).TemplatedItems;
                for (var i = 0; i < cells.Count; i++)
                {
                    var cell = cells[i];
                    text.AppendLine($"{indent}{Number(new Item { Owner = listView, Data = cell.BindingContext, Index = i, Cell = cell })} item:{(cell is TextCell textCell ? $" {textCell.Text} {textCell.Detail}" : "")}");
                    if (cell is ViewCell viewCell && viewCell.View != null)
                    {
                        Walk(viewCell.View, text, indent + "    ", false);
                    }
                }
            }
            else if (element is ItemsView itemsView)
            {
                WalkItems(itemsView, text, indent);
            }
            else
            {
                foreach (var child in ((IElementController)element).LogicalChildren)
                {
                    Walk(child, text, indent, inTap);
                }
            }
        }

        private static string Number(object target)
        {
            _targets.Add(target);
            return $"[{_targets.Count}]";
        }

        private static string Text(Label label) => label.FormattedText?.ToString() ?? label.Text;

        /// Builds each item's view from the ItemTemplate with the item as BindingContext, as the
        /// platform's renderer does.
        private static void WalkItems(ItemsView itemsView, StringBuilder text, string indent)
        {
            var items = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var isEmpty = items.Count == 0;
            if (isEmpty && itemsView.EmptyView != null)
            {
                items.Add(itemsView.EmptyView);
            }
            var selectable = itemsView is SelectableItemsView { SelectionMode: not SelectionMode.None } ? (SelectableItemsView)itemsView : null;
            // Every item is built on each print, whereas Android's list builds views only for the
            // rows that are on screen.
            for (var i = 0; i < items.Count; i++)
            {
                var data = items[i];
                var template = isEmpty ? itemsView.EmptyViewTemplate : itemsView.ItemTemplate;
                template = template is DataTemplateSelector selector ? selector.SelectTemplate(data, itemsView) : template;
                var view = data as View ?? template?.CreateContent() as View ?? new Label { Text = data?.ToString() };
                if (view != data)
                {
                    view.BindingContext = data;
                }
                itemsView.AddLogicalChild(view);
                _itemViews.Add((itemsView, view));
                var selected = selectable != null && (selectable.SelectedItem == data || selectable.SelectedItems.Contains(data));
                var head = selectable != null && !isEmpty ? Number(new Item { Owner = itemsView, Data = data, Index = i }) : " ";
                text.AppendLine($"{indent}{head} {(isEmpty ? "(empty)" : "item")}{(selected ? " (selected)" : "")}:");
                Walk(view, text, indent + "    ", false);
            }
        }

        private static bool Shown(Element element, Element top)
        {
            for (var e = element; e != null && e != top; e = e.Parent)
            {
                if (e is VisualElement { IsVisible: false })
                {
                    return false;
                }
            }
            return true;
        }

        private static string Disabled(VisualElement element) => element.IsEnabled ? "" : " (disabled)";

        private static string Source(ImageSource source) => source switch
        {
            FileImageSource file => file.File,
            UriImageSource uri => uri.Uri?.ToString(),
            null => "(none)",
            _ => "(image)"
        };
    }
}
