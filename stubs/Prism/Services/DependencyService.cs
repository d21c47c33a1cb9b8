// Stands in for Prism (Prism.Forms services): a plain stand-in written from the callers.
namespace Prism.Services
{
    /// <summary>
    /// Injectable access to Xamarin.Forms' DependencyService, where the platform head registers
    /// its services.
    /// </summary>
    public interface IDependencyService
    {
        T Get<T>() where T : class;
    }

    public class DependencyService : IDependencyService
    {
        public T Get<T>() where T : class
        {
            return Xamarin.Forms.DependencyService.Get<T>();
        }
    }
}
