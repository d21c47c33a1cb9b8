namespace Module.Core.Services.Sms
{
    /// <summary>
    /// The phone's SMS retriever, which hands the app an SMS carrying its hash.
    /// </summary>
    public interface ISmsService
    {
        void ListenToSmsRetriever();

        string GetAppHash();
    }
}
