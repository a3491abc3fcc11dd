// Stand-in for the view-model-aware user control of the MVVM library (Catel.Windows.Controls),
// which no registry serves: each control makes and keeps its own view model.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using Catel.MVVM;

[assembly: XmlnsDefinition("http://catel.codeplex.com", "Catel.Windows.Controls")]

namespace Catel.Windows.Controls
{
    /// <summary>
    /// Makes its view model once it is initialized, and again only when DataContext changes to a
    /// new object that the view model can be built from. The view model type comes from
    /// GetViewModelInstance(dataContext), then GetViewModelType(dataContext), then
    /// GetViewModelType(), then by name: Root.*.Xxx[View|Control] gives Root.ViewModels.XxxViewModel.
    /// It is built through a constructor taking the DataContext if there is one. The view model
    /// becomes the DataContext of the Content, and of the control itself only when it has no
    /// DataContext of its own or inherited, so a model DataContext stays in place.
    /// </summary>
    public class UserControl : System.Windows.Controls.UserControl
    {
        /// <summary>The DataContext the view model was made from.</summary>
        private object viewModelSource;

        /// <summary>Whether this control's DataContext was set to the view model here.</summary>
        private bool ownsDataContext;

        public UserControl()
        {
            SkipSearchingForInfoBarMessageControl = DefaultSkipSearchingForInfoBarMessageControlValue;
            DataContextChanged += OnDataContextChanged;
            Loaded += OnLoaded;
        }

        /// <summary>Initial value of <see cref="SkipSearchingForInfoBarMessageControl"/>; no other effect.</summary>
        public static bool DefaultSkipSearchingForInfoBarMessageControlValue { get; set; }

        /// <summary>Kept for the callers; there is no info bar to search for.</summary>
        public bool SkipSearchingForInfoBarMessageControl { get; set; }

        public IViewModel ViewModel { get; private set; }

        protected virtual IViewModel GetViewModelInstance(object dataContext)
        {
            return null;
        }

        protected virtual Type GetViewModelType(object dataContext)
        {
            return null;
        }

        protected virtual Type GetViewModelType()
        {
            return null;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (ViewModel == null)
                UpdateViewModel(DataContext);
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            ApplyDataContext();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == ViewModel)
                return;
            // A DataContext set by others replaces the one set here.
            ownsDataContext = false;
            if (e.NewValue != null && e.NewValue != viewModelSource)
                UpdateViewModel(e.NewValue);
        }

        /// <summary>Links the view model to the parent view's and takes the DataContext if none came.</summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DataContext == null && ViewModel != null)
                ownsDataContext = true;
            ApplyDataContext();
            SetParentViewModel();
        }

        /// <summary>
        /// Makes the view model for <paramref name="dataContext"/>. An existing one is kept
        /// unless the new one can be built from the DataContext.
        /// </summary>
        private void UpdateViewModel(object dataContext)
        {
            IViewModel viewModel = GetViewModelInstance(dataContext);
            if (viewModel == null)
            {
                Type type = GetViewModelType(dataContext) ?? GetViewModelType() ?? FindViewModelType();
                if (type == null)
                    return;
                ConstructorInfo constructor = dataContext == null ? null : type.GetConstructors().FirstOrDefault(c =>
                {
                    var parameters = c.GetParameters();
                    return parameters.Length == 1 && parameters[0].ParameterType.IsInstanceOfType(dataContext);
                });
                if (constructor != null)
                    viewModel = (IViewModel)constructor.Invoke(new[] { dataContext });
                else if (ViewModel == null && type.GetConstructor(Type.EmptyTypes) != null)
                    viewModel = (IViewModel)Activator.CreateInstance(type);
            }
            if (viewModel == null)
                return;
            viewModelSource = dataContext;
            ViewModel = viewModel;
            ApplyDataContext();
            if (IsLoaded)
                SetParentViewModel();
        }

        private Type FindViewModelType()
        {
            string name = GetType().Name;
            if (name.EndsWith("View"))
                name = name.Substring(0, name.Length - "View".Length);
            else if (name.EndsWith("Control"))
                name = name.Substring(0, name.Length - "Control".Length);
            string root = (GetType().Namespace ?? string.Empty).Split('.')[0];
            return GetType().Assembly.GetType(root + ".ViewModels." + name + "ViewModel");
        }

        private void ApplyDataContext()
        {
            if (ViewModel == null)
                return;
            var content = Content as FrameworkElement;
            if (content != null)
                content.DataContext = ViewModel;
            if (ownsDataContext)
                DataContext = ViewModel;
        }

        /// <summary>Sets ParentViewModel to the view model of the nearest enclosing view that has one.</summary>
        private void SetParentViewModel()
        {
            var viewModel = ViewModel as ViewModelBase;
            if (viewModel == null)
                return;
            DependencyObject parent = GetParent(this);
            while (parent != null)
            {
                var view = parent as UserControl;
                if (view != null && view.ViewModel != null)
                {
                    viewModel.ParentViewModel = view.ViewModel;
                    return;
                }
                parent = GetParent(parent);
            }
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            DependencyObject parent = element is Visual ? VisualTreeHelper.GetParent(element) : null;
            return parent ?? LogicalTreeHelper.GetParent(element);
        }
    }
}
