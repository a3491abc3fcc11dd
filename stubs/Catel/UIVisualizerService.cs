// Stand-in for the dialog service of the MVVM library (Catel.MVVM.Services), which no registry
// serves: finds the window of a view model by name and shows it modally.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Catel.MVVM.Services
{
    /// <summary>
    /// Maps Root.ViewModels.XxxViewModel to the window Root.Views.Xxx, found in the view model's
    /// assembly, the entry assembly or another loaded one. A new window is made on each call.
    /// </summary>
    public class UIVisualizerService : IUIVisualizerService
    {
        /// <summary>
        /// Builds the window through a constructor taking the view model if it has one, sets
        /// DataContext to the view model and Owner to the active window (when the window set
        /// none), and shows it modally. <see cref="ViewModelBase"/>'s Close closes it.
        /// </summary>
        public bool? ShowDialog(IViewModel viewModel, EventHandler completedProc = null)
        {
            Type viewType = FindViewType(viewModel.GetType());
            if (viewType == null)
                throw new InvalidOperationException("No view found for " + viewModel.GetType().FullName);

            ConstructorInfo constructor = viewType.GetConstructors().FirstOrDefault(c =>
            {
                var parameters = c.GetParameters();
                return parameters.Length == 1 && parameters[0].ParameterType.IsInstanceOfType(viewModel);
            });
            var window = (Window)(constructor != null ? constructor.Invoke(new object[] { viewModel }) : Activator.CreateInstance(viewType));
            window.DataContext = viewModel;
            if (window.Owner == null && Application.Current != null)
            {
                Window active = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w != window);
                if (active != null)
                    window.Owner = active;
            }

            EventHandler close = (sender, e) => window.Close();
            var closable = viewModel as ViewModelBase;
            if (closable != null)
                closable.Closed += close;
            bool? result;
            try
            {
                result = window.ShowDialog();
            }
            finally
            {
                if (closable != null)
                    closable.Closed -= close;
            }
            if (completedProc != null)
                completedProc(this, EventArgs.Empty);
            return result;
        }

        private static Type FindViewType(Type viewModelType)
        {
            string ns = viewModelType.Namespace ?? string.Empty;
            int dot = ns.LastIndexOf('.');
            string name = viewModelType.Name;
            if (name.EndsWith("ViewModel"))
                name = name.Substring(0, name.Length - "ViewModel".Length);
            string viewName = (dot < 0 ? string.Empty : ns.Substring(0, dot + 1)) + "Views." + name;

            var assemblies = new[] { viewModelType.Assembly, Assembly.GetEntryAssembly() }
                .Concat(AppDomain.CurrentDomain.GetAssemblies());
            foreach (Assembly assembly in assemblies)
            {
                Type type = assembly == null ? null : assembly.GetType(viewName);
                if (type != null && typeof(Window).IsAssignableFrom(type))
                    return type;
            }
            return null;
        }
    }
}
