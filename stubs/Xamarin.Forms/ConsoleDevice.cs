// Stands in for the phone and Xamarin.Forms' platform, which can't be had here: runs the app on one UI thread,
// shows the visible page as text and takes the user's taps as typed lines.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Xamarin.Forms
{
    public sealed class ConsoleDevice
    {
        const string Usage = "usage: tab TITLE | tap N | image N | click TEXT | search [TEXT] | refresh | back | quit";
        readonly UiThread ui = new UiThread();
        readonly Shell shell;

        // Starts the platform and loads the app, as MainActivity does on a phone.
        public ConsoleDevice(Application app)
        {
            shell = (Shell)app.MainPage;
            Run(() => { app.OnStart(); shell.CurrentPage.SendAppearing(); });
        }

        // Reads actions, one a line, and prints the screen after each; the app's own logging goes to stderr.
        public static void Run(Application app, TextReader input)
        {
            var screen = Console.Out;
            Console.SetOut(Console.Error);
            var device = new ConsoleDevice(app);
            screen.WriteLine(device.Screen);
            for (string line; (line = input.ReadLine()?.Trim()) != null && line != "quit";)
                screen.WriteLine(device.Do(line));
        }

        // Does one action, runs until the app is idle, and returns the screen (or the usage).
        public string Do(string action)
        {
            var words = action.Split(new[] { ' ' }, 2);
            var arg = words.Length > 1 ? words[1].Trim() : "";
            var page = shell.CurrentPage;
            int.TryParse(arg, out int n);
            var item = page.Tree().OfType<CollectionView>().FirstOrDefault()?.children.ElementAtOrDefault(n - 1);
            Action act = null;
            switch (words[0])
            {
                case "tab":
                    var section = shell.CurrentItem.Items.FirstOrDefault(s => s.Items[0].Title == arg);
                    if (section != null)
                        act = () => shell.Select(section);
                    break;
                case "tap":
                    var tap = (item as View)?.GestureRecognizers.FirstOrDefault();
                    if (tap != null)
                        act = tap.SendTapped;
                    break;
                case "image":
                    var flag = item?.Tree().OfType<Image>().FirstOrDefault()?.GestureRecognizers.FirstOrDefault();
                    if (flag != null)
                        act = flag.SendTapped;
                    break;
                case "click":
                    var button = page.Tree().OfType<Button>().FirstOrDefault(b => b.Text == arg);
                    if (button != null)
                        act = button.SendClicked;
                    break;
                case "search":
                    var bar = page.Tree().OfType<SearchBar>().FirstOrDefault();
                    if (bar != null)
                        act = () => { bar.Text = arg; bar.OnSearchButtonPressed(); };
                    break;
                case "refresh":
                    var refresh = page.Tree().OfType<RefreshView>().FirstOrDefault();
                    if (refresh != null)
                        act = () => refresh.IsRefreshing = true;
                    break;
                case "back":
                    act = shell.Back;
                    break;
            }
            if (act == null)
                return Usage;
            Run(act);
            return Screen;
        }

        // The tab bar, the page title, the buttons, the search bar, then a line per list item.
        public string Screen
        {
            get
            {
                var text = new StringBuilder();
                var bar = shell.CurrentItem;
                if (bar.IsVisible)
                    text.AppendLine(string.Join("  ", bar.Items.Select(s => s == bar.CurrentItem ? "[" + s.Items[0].Title + "]" : s.Items[0].Title)));
                var page = shell.CurrentPage;
                text.AppendLine("== " + page.Title + " ==");
                var buttons = page.Tree().OfType<Button>().Select(b => b.Text).ToList();
                if (buttons.Count > 0)
                    text.AppendLine(string.Join(" ", buttons));
                foreach (var search in page.Tree().OfType<SearchBar>())
                    text.AppendLine("search: " + search.Text);
                var list = page.Tree().OfType<CollectionView>().FirstOrDefault();
                int i = 0;
                foreach (var item in list?.children ?? Enumerable.Empty<BindableObject>())
                    text.AppendLine(++i + ". " + string.Join(" | ", item.Tree().Where(v => v is Label || v is Image).Select(v => v is Label l ? l.Text : ((Image)v).Source)));
                return text.ToString().TrimEnd();
            }
        }

        void Run(Action act)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(ui);
            try
            {
                act();
                ui.RunUntilIdle();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        // Queues continuations and counts async operations (async void methods report start and end).
        sealed class UiThread : SynchronizationContext
        {
            readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
            int operations;

            public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));
            public override void OperationStarted() => Interlocked.Increment(ref operations);
            public override void OperationCompleted() => Interlocked.Decrement(ref operations);

            public void RunUntilIdle()
            {
                while (operations > 0 || queue.Count > 0)
                    if (queue.TryTake(out var work, 50))
                        work();
            }
        }
    }
}
