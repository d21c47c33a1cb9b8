// Stands in for Prism (Prism.Core events): a plain stand-in written from the callers.
namespace Prism.Events
{
    /// <summary>
    /// Where a subscriber of an event is called.
    /// </summary>
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }
}
