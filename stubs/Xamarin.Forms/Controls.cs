// Stands in for Xamarin.Forms, which can't be had here: the views that Obdebex's XAML uses, with their
// behaviour and no layout, styles or drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Input;

namespace Xamarin.Forms
{
    /// <summary>
    /// Only Black and Gray exist, held by name with no color channels, unlike Xamarin.Forms' Color,
    /// which holds RGBA values and many named colors.
    /// </summary>
    public struct Color
    {
        readonly string name;
        Color(string name) { this.name = name; }
        public static readonly Color Black = new Color("Black");
        public static readonly Color Gray = new Color("Gray");
    }

    public class View : BindableObject
    {
        public IList<TapGestureRecognizer> GestureRecognizers { get; } = new List<TapGestureRecognizer>();
    }

    [ContentProperty("Children")]
    public class Layout : View
    {
        public IList<View> Children { get; } = new List<View>();
    }

    public class StackLayout : Layout { }

    public class Grid : Layout { }

    public class BoxView : View { }

    public class Label : View
    {
        public string Text { get; set; }
    }

    public class Image : View
    {
        /// <summary>
        /// A plain string here, where Xamarin.Forms' Image.Source is an ImageSource.
        /// </summary>
        public string Source { get; set; }
    }

    public class Button : View
    {
        public string Text { get; set; }
        public Color BackgroundColor { get; set; }
        public event EventHandler Clicked;
        public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Carries no values, unlike Xamarin.Forms, whose args give OldTextValue and NewTextValue.
    /// </summary>
    public class TextChangedEventArgs : EventArgs { }

    public class SearchBar : View
    {
        string text;
        public string Text
        {
            get => text;
            set
            {
                if (text == value)
                    return;
                text = value;
                OnPropertyChanged();
                TextChanged?.Invoke(this, new TextChangedEventArgs());
            }
        }
        public ICommand SearchCommand { get; set; }
        public object SearchCommandParameter { get; set; }
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public void OnSearchButtonPressed() => SearchCommand?.Execute(SearchCommandParameter);
    }

    public class TapGestureRecognizer : BindableObject
    {
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
        internal void SendTapped() => Command?.Execute(CommandParameter);
    }

    // Runs its Command whenever IsRefreshing turns true.
    [ContentProperty("Content")]
    public class RefreshView : View
    {
        bool refreshing;
        public View Content { get; set; }
        public ICommand Command { get; set; }
        public bool IsRefreshing
        {
            get => refreshing;
            set
            {
                if (refreshing == value)
                    return;
                refreshing = value;
                OnPropertyChanged();
                if (value)
                    Command?.Execute(null);
            }
        }
    }

    // Makes one view per item of ItemsSource from ItemTemplate, with the item as its BindingContext.
    public class CollectionView : View
    {
        IEnumerable items;
        DataTemplate template;

        public IEnumerable ItemsSource
        {
            get => items;
            set
            {
                if (items is INotifyCollectionChanged old)
                    old.CollectionChanged -= Rebuild;
                items = value;
                if (items is INotifyCollectionChanged watched)
                    watched.CollectionChanged += Rebuild;
                Rebuild(this, null);
            }
        }

        public DataTemplate ItemTemplate
        {
            get => template;
            set { template = value; Rebuild(this, null); }
        }

        // Items added at the end get views of their own; any other change makes them all again.
        void Rebuild(object sender, NotifyCollectionChangedEventArgs e)
        {
            bool append = e?.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex == children.Count;
            if (!append)
                foreach (var view in children.ToArray())
                    view.Parent = null;
            if (items == null || template == null)
                return;
            foreach (var item in append ? e.NewItems : items)
            {
                var view = (BindableObject)template.CreateContent();
                view.BindingContext = item;
                view.Parent = this;
            }
        }
    }

    public class DataTemplate
    {
        readonly Func<object> load;
        public DataTemplate(Func<object> loadTemplate) { load = loadTemplate; }
        public DataTemplate(Type type) : this(() => Activator.CreateInstance(type)) { }
        public object CreateContent() => load();
    }
}
