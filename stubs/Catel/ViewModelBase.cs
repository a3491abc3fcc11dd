// Stand-in for the view-model base of the MVVM library (Catel.MVVM), which no registry serves:
// the [Model] / [ViewModelToModel] mapping, services and parent link its callers use. Names no
// WPF type, so view models load in a host that has no WPF.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Catel.Data;
using Catel.IoC;

namespace Catel.MVVM
{
    /// <summary>A view model, as held by views and as a parent view model.</summary>
    public interface IViewModel
    {
    }

    /// <summary>Marks the view-model property that holds the model.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ModelAttribute : Attribute
    {
    }

    /// <summary>
    /// Maps a view-model property onto the property of the same name of the model held in the
    /// [Model] property named <see cref="Model"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ViewModelToModelAttribute : Attribute
    {
        public ViewModelToModelAttribute(string model)
        {
            Model = model;
        }

        public string Model { get; }
    }

    /// <summary>
    /// Base of the view models. While a [Model] property holds no model, mapped properties are
    /// plain view-model values. Assigning a model copies its mapped values into the view model;
    /// setting a mapped property writes it through the model's CLR setter; a change raised by
    /// the model is copied back. View-model CLR getters and setters are never called here.
    /// </summary>
    public abstract class ViewModelBase : ModelBase, IViewModel
    {
        /// <summary>Per view-model type: [Model] property name to the names mapped onto it.</summary>
        private static readonly ConcurrentDictionary<Type, Dictionary<string, List<string>>> mappings = new ConcurrentDictionary<Type, Dictionary<string, List<string>>>();

        /// <summary>[Model] property name to the model this instance listens to.</summary>
        private readonly Dictionary<string, INotifyPropertyChanged> models = new Dictionary<string, INotifyPropertyChanged>();

        /// <summary>What the models' PropertyChanged holds: a weak link back to this view model.</summary>
        private readonly ModelListener listener;

        /// <summary>The flags have no effect; every call shape of the callers binds here.</summary>
        protected ViewModelBase(bool registerInMediator = true, bool addConstructorForExpressions = false, bool addParameterlessConstructorForSerialization = false, bool validateOnModelChange = false, bool useDataErrorInfoValidation = false, bool addIDataErrorInfoValidation = false)
        {
            listener = new ModelListener(this);
        }

        /// <summary>
        /// Passes a model's changes on to its view model while that lives, so that a model does
        /// not keep its view models alive; once the view model is gone it stops listening.
        /// </summary>
        private sealed class ModelListener
        {
            private readonly WeakReference<ViewModelBase> owner;

            public ModelListener(ViewModelBase owner)
            {
                this.owner = new WeakReference<ViewModelBase>(owner);
            }

            public void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                ViewModelBase viewModel;
                if (owner.TryGetTarget(out viewModel))
                    viewModel.OnMappedModelPropertyChanged(sender, e);
                else
                    ((INotifyPropertyChanged)sender).PropertyChanged -= OnPropertyChanged;
            }
        }

        /// <summary>Raised by <see cref="Close"/>; a dialog shown for this view model closes.</summary>
        internal event EventHandler Closed;

        public virtual string Title
        {
            get { return string.Empty; }
        }

        /// <summary>The view model of the nearest enclosing view, set by the view.</summary>
        public IViewModel ParentViewModel { get; set; }

        /// <summary>The default service locator.</summary>
        protected ServiceLocator ServiceLocator
        {
            get { return (ServiceLocator)Catel.IoC.ServiceLocator.Default; }
        }

        protected T GetService<T>()
        {
            return ServiceLocator.ResolveType<T>();
        }

        protected void Close()
        {
            var handler = Closed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>Stores the value, then applies the model mapping (see the class remarks).</summary>
        protected new void SetValue(PropertyData property, object value)
        {
            if (!SetValueCore(property.Name, value, property))
                return;
            var mapping = GetMapping(GetType());
            List<string> mapped;
            if (mapping.TryGetValue(property.Name, out mapped))
            {
                AttachModel(property.Name, value as INotifyPropertyChanged, mapped);
                return;
            }
            foreach (var pair in mapping)
            {
                if (!pair.Value.Contains(property.Name))
                    continue;
                object model;
                if (TryGetStoredValue(pair.Key, out model) && model != null)
                {
                    var modelProperty = model.GetType().GetProperty(property.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    if (modelProperty != null && modelProperty.CanWrite)
                        modelProperty.SetValue(model, value);
                }
            }
        }

        private void AttachModel(string modelName, INotifyPropertyChanged model, List<string> mapped)
        {
            lock (models)
            {
                INotifyPropertyChanged old;
                if (models.TryGetValue(modelName, out old) && old != null)
                    old.PropertyChanged -= listener.OnPropertyChanged;
                models[modelName] = model;
                if (model != null)
                    model.PropertyChanged += listener.OnPropertyChanged;
            }
            if (model == null)
                return;
            foreach (string name in mapped)
                CopyFromModel(model, name);
        }

        private void OnMappedModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var mapping = GetMapping(GetType());
            var names = new List<string>();
            lock (models)
            {
                foreach (var pair in models)
                {
                    if (!ReferenceEquals(pair.Value, sender))
                        continue;
                    foreach (string name in mapping[pair.Key])
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || name == e.PropertyName)
                            names.Add(name);
                    }
                }
            }
            foreach (string name in names)
                CopyFromModel(sender, name);
        }

        /// <summary>Reads the model's CLR property into the view-model value; raises only on change.</summary>
        private void CopyFromModel(object model, string name)
        {
            var modelProperty = model.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (modelProperty != null && modelProperty.CanRead)
                SetValueCore(name, modelProperty.GetValue(model), null);
        }

        private static Dictionary<string, List<string>> GetMapping(Type type)
        {
            return mappings.GetOrAdd(type, t =>
            {
                var mapping = new Dictionary<string, List<string>>();
                foreach (var property in t.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                {
                    if (property.IsDefined(typeof(ModelAttribute), true) && !mapping.ContainsKey(property.Name))
                        mapping[property.Name] = new List<string>();
                }
                foreach (var property in t.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                {
                    var attribute = property.GetCustomAttribute<ViewModelToModelAttribute>(true);
                    List<string> mapped;
                    if (attribute != null && mapping.TryGetValue(attribute.Model, out mapped))
                        mapped.Add(property.Name);
                }
                return mapping;
            });
        }
    }
}
