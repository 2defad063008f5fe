// Stands in for Xamarin.Forms, which can't be had here: the application, pages, Shell and its navigation,
// with only what Obdebex uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Application : BindableObject
    {
        public Application() { Current = this; }
        public static Application Current { get; set; }
        public Page MainPage { get; set; }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnSleep() { }
        protected internal virtual void OnResume() { }
    }

    public class Page : BindableObject
    {
        public string Title { get; set; }
        protected virtual void OnAppearing() { }
        internal void SendAppearing() => OnAppearing();
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public View Content { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class QueryPropertyAttribute : Attribute
    {
        public QueryPropertyAttribute(string name, string queryId)
        {
            Name = name;
            QueryId = queryId;
        }
        public string Name { get; }
        public string QueryId { get; }
    }

    public static class Routing
    {
        internal static readonly Dictionary<string, Type> Routes = new Dictionary<string, Type>();
        public static void RegisterRoute(string route, Type type) => Routes[route] = type;
    }

    [ContentProperty("Items")]
    public class Shell : Page
    {
        public static Shell Current => Application.Current?.MainPage as Shell;
        public IList<ShellItem> Items { get; } = new List<ShellItem>();
        /// <summary>
        /// Always the first item, with no setter, unlike Xamarin.Forms, where Shell.CurrentItem can
        /// be set.
        /// </summary>
        public ShellItem CurrentItem => Items[0];
        internal Page CurrentPage => CurrentItem.CurrentItem.Top;

        // Makes the route's page, sets its query properties and pushes it on the tab's stack.
        public Task GoToAsync(string state)
        {
            int q = state.IndexOf('?');
            // Only a registered route name with an optional query works: unlike Xamarin.Forms,
            // there is no '..', '//' or multi-segment route, and an unregistered name throws
            // KeyNotFoundException from the dictionary.
            var page = (Page)Activator.CreateInstance(Routing.Routes[q < 0 ? state : state.Substring(0, q)]);
            foreach (var pair in q < 0 ? new string[0] : state.Substring(q + 1).Split('&'))
            {
                var kv = pair.Split(new[] { '=' }, 2);
                foreach (var target in new[] { page, page.BindingContext }.Where(t => t != null))
                    foreach (QueryPropertyAttribute a in target.GetType().GetCustomAttributes(typeof(QueryPropertyAttribute), true))
                        if (a.QueryId == kv[0])
                            target.GetType().GetProperty(a.Name).SetValue(target, Uri.UnescapeDataString(kv[1]));
            }
            CurrentItem.CurrentItem.Stack.Add(page);
            // Only the new page gets OnAppearing; no page here ever gets OnDisappearing, which
            // pages in Xamarin.Forms do.
            page.SendAppearing();
            return Task.CompletedTask;
        }

        internal void Back()
        {
            var stack = CurrentItem.CurrentItem.Stack;
            if (stack.Count < 2)
                return;
            stack.RemoveAt(stack.Count - 1);
            CurrentPage.SendAppearing();
        }

        internal void Select(ShellSection section)
        {
            CurrentItem.CurrentItem = section;
            CurrentPage.SendAppearing();
        }
    }

    [ContentProperty("Items")]
    public class ShellItem
    {
        ShellSection current;
        public bool IsVisible { get; set; } = true;
        public IList<ShellSection> Items { get; } = new List<ShellSection>();
        public ShellSection CurrentItem
        {
            get => current ?? Items[0];
            set => current = value;
        }
    }

    public class TabBar : ShellItem { }

    public class ShellSection
    {
        internal readonly List<Page> Stack = new List<Page>();
        public string Route { get; set; }
        public IList<ShellContent> Items { get; } = new List<ShellContent>();

        // A tab's page is made from its ContentTemplate the first time it shows.
        internal Page Top
        {
            get
            {
                if (Stack.Count == 0)
                    Stack.Add((Page)Items[0].ContentTemplate.CreateContent());
                return Stack[Stack.Count - 1];
            }
        }

        public static implicit operator ShellSection(ShellContent content)
        {
            var section = new ShellSection { Route = "IMPL_" + content.Route };
            section.Items.Add(content);
            return section;
        }
    }

    public class ShellContent
    {
        public string Title { get; set; }
        public string Route { get; set; }
        public DataTemplate ContentTemplate { get; set; }
    }
}
