// Stands in for Xamarin.Forms, which can't be had here: bindable objects, bindings and commands,
// with only what Obdebex and its XAML use.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class BindableObject : INotifyPropertyChanged
    {
        object context;
        BindableObject parent;
        internal readonly List<BindableObject> children = new List<BindableObject>();
        internal readonly List<Binding> bindings = new List<Binding>();
        internal readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        // BindingContext passes down to children unless a child has its own.
        public object BindingContext
        {
            get => context ?? parent?.BindingContext;
            set { context = value; ApplyBindings(); }
        }

        public BindableObject Parent
        {
            get => parent;
            set
            {
                parent?.children.Remove(this);
                parent = value;
                parent?.children.Add(this);
                ApplyBindings();
            }
        }

        public T FindByName<T>(string name) => names.TryGetValue(name, out var o) ? (T)o : default;

        internal void SetBinding(PropertyInfo property, Binding binding)
        {
            binding.Target = this;
            binding.Property = property;
            bindings.Add(binding);
            binding.Apply();
        }

        void ApplyBindings()
        {
            foreach (var b in bindings)
                b.Apply();
            foreach (var c in children.ToArray())
                c.ApplyBindings();
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            foreach (var b in bindings.Where(b => b.Mode == BindingMode.TwoWay && b.Property.Name == propertyName))
                b.PushBack();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal IEnumerable<BindableObject> Tree() => new[] { this }.Concat(children.SelectMany(c => c.Tree()));
    }

    /// <summary>
    /// Only two modes exist, unlike Xamarin.Forms, which also has OneWay, OneWayToSource and
    /// OneTime; Default acts one way here.
    /// </summary>
    public enum BindingMode { Default, TwoWay }

    public sealed class RelativeSource
    {
        public Type AncestorType { get; set; }
    }

    // Updates its target when the source raises PropertyChanged; TwoWay ones also write back.
    public sealed class Binding
    {
        public string Path { get; set; } = ".";
        public BindingMode Mode { get; set; }
        public object Source { get; set; }
        internal BindableObject Target;
        internal PropertyInfo Property;
        object source;

        internal void Apply()
        {
            if (source is INotifyPropertyChanged old)
                old.PropertyChanged -= SourceChanged;
            source = Source is RelativeSource r ? Ancestors().Select(o => o.BindingContext).FirstOrDefault(r.AncestorType.IsInstanceOfType)
                : Source is Func<object> reference ? reference()
                : Source ?? Target.BindingContext;
            if (source is INotifyPropertyChanged watched)
                watched.PropertyChanged += SourceChanged;
            Push();
        }

        IEnumerable<BindableObject> Ancestors()
        {
            for (var p = Target; p != null; p = p.Parent)
                yield return p;
        }

        void SourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Path)
                Push();
        }

        void Push()
        {
            // Path is read as one property name of the source, so a dotted path such as A.B
            // matches nothing and the target is left unset, whereas Xamarin.Forms follows dotted
            // paths and indexers.
            var p = Path == "." ? null : source?.GetType().GetProperty(Path);
            if (source != null && (Path == "." || p != null))
                Property.SetValue(Target, Xaml.Extensions.Convert(p == null ? source : p.GetValue(source), Property.PropertyType));
        }

        internal void PushBack() => source?.GetType().GetProperty(Path)?.SetValue(source, Property.GetValue(Target));
    }

    public class Command : ICommand
    {
        readonly Action<object> execute;

        public Command(Action execute) : this(o => execute()) { }
        public Command(Action<object> execute) { this.execute = execute; }

        /// <summary>
        /// Handlers are dropped, so CanExecuteChanged never fires, unlike Xamarin.Forms' Command,
        /// which raises it from ChangeCanExecute.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => execute(parameter);
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => execute((T)o)) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}
