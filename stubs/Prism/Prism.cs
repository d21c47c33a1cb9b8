// Stands in for Prism (Prism.Forms / Prism.DryIoc): a plain stand-in written from the callers.
using System;
using Prism.Ioc;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Behaviors")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Navigation")]

namespace Prism
{
    /// <summary>
    /// Told by its tab host when it becomes the selected tab (true) or stops being it (false).
    /// </summary>
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }

    /// <summary>
    /// Platform head's registrations, run before the application's own RegisterTypes.
    /// </summary>
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }
}
