// Stands in for App Center Distribute (in-app updates, Microsoft.AppCenter.Distribute): the app only names the type
// when it starts App Center, so it does nothing.
namespace Microsoft.AppCenter.Distribute
{
    public static class Distribute
    {
    }
}
