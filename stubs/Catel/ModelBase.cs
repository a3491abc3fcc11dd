// Stand-in for the model base of the MVVM library (Catel.Data), which no registry serves:
// registered properties kept in a per-instance value bag. Names no WPF type, so models load
// in a host that has no WPF.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;

namespace Catel.Data
{
    /// <summary>
    /// A property registered by <see cref="ModelBase.RegisterProperty(string, Type, object, EventHandler{PropertyChangedEventArgs}, bool, bool)"/>:
    /// its name, type and default. Values live in each instance, keyed by the name.
    /// </summary>
    public class PropertyData
    {
        internal PropertyData(string name, Type type, object defaultValue, Func<object> createDefaultValue)
        {
            Name = name;
            Type = type;
            DefaultValue = defaultValue;
            CreateDefaultValue = createDefaultValue;
        }

        internal string Name { get; }

        internal Type Type { get; }

        /// <summary>Already converted to <see cref="Type"/>; a value type's default when none was given.</summary>
        internal object DefaultValue { get; }

        internal Func<object> CreateDefaultValue { get; }
    }

    /// <summary>Thrown for a property that is not registered.</summary>
    public class InvalidPropertyException : Exception
    {
        public InvalidPropertyException(string propertyName)
            : base("Property '" + propertyName + "' is not registered")
        {
        }
    }

    /// <summary>
    /// Base of the models: properties registered once per class, values stored per instance and
    /// safe to set from any thread. PropertyChanged is raised only when a value really changes.
    /// </summary>
    [Serializable]
    public abstract class ModelBase : INotifyPropertyChanged
    {
        private Dictionary<string, object> values = new Dictionary<string, object>();

        protected ModelBase()
        {
        }

        /// <summary>Chained by the models' serialization constructors; nothing is restored.</summary>
        protected ModelBase(SerializationInfo info, StreamingContext context)
            : this()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Accepted for compatibility; this base does no validation.</summary>
        public static bool SuspendValidationForAllModels { get; set; }

        /// <summary>
        /// Registers a property. A default of another type (an int for a uint or enum property)
        /// is converted to <paramref name="type"/> here; the last three arguments have no effect.
        /// </summary>
        public static PropertyData RegisterProperty(string name, Type type, object defaultValue = null, EventHandler<PropertyChangedEventArgs> propertyChangedEventHandler = null, bool includeInSerialization = true, bool includeInBackup = true)
        {
            return new PropertyData(name, type, ConvertValue(defaultValue, type), null);
        }

        /// <summary>Registers a property whose default is made by a factory (null: no default).</summary>
        public static PropertyData RegisterProperty(string name, Type type, Func<object> createDefaultValue)
        {
            return new PropertyData(name, type, ConvertValue(null, type), createDefaultValue);
        }

        public static PropertyData RegisterProperty<TValue>(string name, Type type, TValue defaultValue)
        {
            return RegisterProperty(name, type, (object)defaultValue, null);
        }

        /// <summary>The stored value, else the registered default, else default(T).</summary>
        protected T GetValue<T>(PropertyData property)
        {
            object value;
            lock (values)
            {
                if (!values.TryGetValue(property.Name, out value))
                {
                    if (property.CreateDefaultValue != null)
                    {
                        value = ConvertValue(property.CreateDefaultValue(), property.Type);
                        values[property.Name] = value;
                    }
                    else
                    {
                        value = property.DefaultValue;
                    }
                }
            }
            return value == null ? default(T) : (T)value;
        }

        protected void SetValue(PropertyData property, object value)
        {
            SetValueCore(property.Name, value, property);
        }

        /// <summary>
        /// A new instance of the same runtime type with its own copy of the values, and no
        /// PropertyChanged subscribers or message registrations of this one.
        /// </summary>
        public object Clone()
        {
            var clone = (ModelBase)MemberwiseClone();
            clone.PropertyChanged = null;
            lock (values)
            {
                clone.values = new Dictionary<string, object>(values);
            }
            return clone;
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged when it differs from the current one
        /// (the registered default if nothing is stored; with no <paramref name="property"/> an
        /// unstored value counts as changed). Returns whether it changed.
        /// </summary>
        internal bool SetValueCore(string name, object value, PropertyData property)
        {
            lock (values)
            {
                object old;
                bool stored = values.TryGetValue(name, out old);
                if (!stored && property != null && property.CreateDefaultValue == null)
                {
                    old = property.DefaultValue;
                    stored = true;
                }
                if (stored && Equals(old, value))
                    return false;
                values[name] = value;
            }
            RaisePropertyChanged(name);
            return true;
        }

        internal bool TryGetStoredValue(string name, out object value)
        {
            lock (values)
            {
                return values.TryGetValue(name, out value);
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>The value as <paramref name="type"/>; null for a value type gives its default.</summary>
        private static object ConvertValue(object value, Type type)
        {
            if (value == null)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
                return Enum.ToObject(target, value);
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
