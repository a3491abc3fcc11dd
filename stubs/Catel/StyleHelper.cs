// Stand-in for the style helper of the MVVM library (Catel.Windows), which no registry serves,
// and for the library namespaces the program imports without using anything in them.
namespace Catel.Windows
{
    /// <summary>The program's styles need no forwarders, so the call changes nothing.</summary>
    public static class StyleHelper
    {
        public static void CreateStyleForwardersForDefaultStyles()
        {
        }
    }
}

namespace Catel.Services
{
    /// <summary>Keeps the imported namespace present.</summary>
    public static class ServicesNamespace
    {
    }
}

namespace Catel.Logging
{
    /// <summary>Keeps the imported namespace present.</summary>
    public static class LoggingNamespace
    {
    }
}

namespace Catel.Collections
{
    /// <summary>Keeps the imported namespace present.</summary>
    public static class CollectionsNamespace
    {
    }
}

namespace Catel.Windows.Data
{
    /// <summary>Keeps the imported namespace present.</summary>
    public static class DataNamespace
    {
    }
}

namespace Catel.Windows.Interactivity
{
    /// <summary>Keeps the imported namespace present.</summary>
    public static class InteractivityNamespace
    {
    }
}

namespace Catel.MVVM.Views
{
    /// <summary>Keeps the imported namespace present.</summary>
    public static class ViewsNamespace
    {
    }
}
