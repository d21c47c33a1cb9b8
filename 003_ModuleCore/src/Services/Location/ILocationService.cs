using System.Collections.Generic;
using System.Threading.Tasks;

namespace Module.Core.Services.Location
{
    public interface ILocationService
    {
        /// <summary>
        /// The phone's current position.
        /// </summary>
        Task<(double latitude, double longitude)> GetGpsLocation();

        /// <summary>
        /// The last position the phone knows, or its current one when it knows none.
        /// </summary>
        Task<(double Latitude, double Longitude)> GetLastGpsLocation();

        Task<IEnumerable<Models.Location.Location>> GetMCPLocations(string token);

        Task<IEnumerable<Models.Location.Location>> GetMPLocations(string token);
    }
}
