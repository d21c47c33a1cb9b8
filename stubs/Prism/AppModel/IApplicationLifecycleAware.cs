// Stands in for Prism (Prism.Forms): a plain stand-in written from the callers.
namespace Prism.AppModel
{
    /// <summary>
    /// A page or view model told when the application sleeps or resumes while it is shown.
    /// </summary>
    public interface IApplicationLifecycleAware
    {
        void OnResume();

        void OnSleep();
    }
}
