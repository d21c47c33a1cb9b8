/*
 * Holds the activation result as strings; the camelCase property names are kept as written, so any
 * name-based binding must use these spellings.
 */
namespace Module.Wallet.Models
{
    public class FinnetActivationResponse
    {
        public string statusCode { get; set; }
        public string statusDesc { get; set; }
        public string processingTime { get; set; }
        public string custStatusCode { get; set; }
        public string custStatusDesc { get; set; }

        public FinnetActivationResponse()
        {
        }
    }
}
