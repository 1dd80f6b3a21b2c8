// Stand-in for the Xamarin.Forms binding engine: BindableObject, BindableProperty, Binding, Command.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public sealed class BindableProperty
    {
        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public object DefaultValue { get; private set; }
        internal Action<BindableObject, object, object> Changed;

        /// <summary>
        /// The declaringType argument is ignored here, whereas Xamarin.Forms keeps it as the
        /// property's DeclaringType.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            Action<BindableObject, object, object> propertyChanged = null)
        {
            return new BindableProperty { PropertyName = propertyName, ReturnType = returnType, DefaultValue = defaultValue, Changed = propertyChanged };
        }
    }

    public abstract class BindingBase
    {
    }

    public class Binding : BindingBase
    {
        public string Path { get; set; }

        public Binding(string path)
        {
            Path = path;
        }

        internal object Read(object source)
        {
            // Each dotted part is looked up only as a public instance property, so an indexer part
            // such as Items[0] gives null here, whereas Xamarin.Forms binding paths support
            // indexers.
            foreach (var part in Path.Split('.'))
            {
                if (source == null || part.Length == 0)
                    continue;
                var property = source.GetType().GetProperty(part, BindingFlags.Public | BindingFlags.Instance);
                source = property == null ? null : property.GetValue(source);
            }
            return source;
        }
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class BindableObject
    {
        private readonly Dictionary<BindableProperty, object> _values = new Dictionary<BindableProperty, object>();
        private readonly Dictionary<BindableProperty, Binding> _bindings = new Dictionary<BindableProperty, Binding>();
        private object _bindingContext;
        private INotifyPropertyChanged _watched;
        internal bool ContextSet;

        public object BindingContext
        {
            get { return _bindingContext; }
            set
            {
                ContextSet = value != null;
                SetContext(value);
            }
        }

        internal void SetContext(object context)
        {
            if (_watched != null)
                _watched.PropertyChanged -= SourceChanged;
            _bindingContext = context;
            _watched = context as INotifyPropertyChanged;
            if (_watched != null)
                _watched.PropertyChanged += SourceChanged;
            foreach (var property in new List<BindableProperty>(_bindings.Keys))
                Apply(property);
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged()
        {
        }

        public object GetValue(BindableProperty property)
        {
            object value;
            return _values.TryGetValue(property, out value) ? value : property.DefaultValue;
        }

        /// <summary>
        /// Unlike Xamarin.Forms, whose BindableObject implements INotifyPropertyChanged, setting a
        /// value here raises no PropertyChanged event and only calls the property's own changed
        /// callback.
        /// </summary>
        public void SetValue(BindableProperty property, object value)
        {
            var old = GetValue(property);
            _values[property] = value;
            if (Equals(old, value))
                return;
            property.Changed?.Invoke(this, old, value);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            _bindings[targetProperty] = (Binding)binding;
            Apply(targetProperty);
        }

        private void SourceChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (var pair in new List<KeyValuePair<BindableProperty, Binding>>(_bindings))
            {
                var root = pair.Value.Path.Split('.')[0];
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == root)
                    Apply(pair.Key);
            }
        }

        private void Apply(BindableProperty property)
        {
            var binding = _bindings[property];
            var value = binding.Read(_bindingContext);
            if (value is string && property.ReturnType == typeof(ImageSource))
                value = (ImageSource)(string)value;
            else if (value != null && !property.ReturnType.IsInstanceOfType(value) && value is IConvertible)
                value = System.Convert.ChangeType(value, property.ReturnType, CultureInfo.CurrentCulture);
            SetValue(property, value ?? property.DefaultValue);
        }
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path)
        {
            self.SetBinding(targetProperty, new Binding(path));
        }
    }

    public class Command : ICommand
    {
        private readonly Action<object> _execute;

        /// <summary>
        /// Handlers added to CanExecuteChanged are dropped here, whereas the Xamarin.Forms Command
        /// keeps them and raises the event from ChangeCanExecute.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        /// <summary>
        /// A null execute is accepted here and fails only when Execute runs, whereas the
        /// Xamarin.Forms Command throws ArgumentNullException in its constructor.
        /// </summary>
        public Command(Action<object> execute)
        {
            _execute = execute;
        }

        public Command(Action execute) : this(o => execute())
        {
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
