using Microsoft.Rest;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DriverApp
{
    using Models;

    /// <summary>
    /// Client of the cargo driver gateway: tours, delivery slots and reservations.
    /// </summary>
    public partial interface IDeliverySlotsAPI : System.IDisposable
    {
        /// <summary>
        /// The base URI of the service.
        /// </summary>
        System.Uri BaseUri { get; set; }

        /// <summary>
        /// Get all reserved time slots within a specified time period
        /// </summary>
        Task<HttpOperationResponse<object>> ListToursWithHttpMessagesAsync(string dispatcherId, System.DateTime fromParameter, System.DateTime to, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Reserve a time slot in the specified tour
        /// </summary>
        Task<HttpOperationResponse<object>> CreateTourWithHttpMessagesAsync(TourRequest body, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Amends the Tour with identifier &lt;id&gt;
        /// </summary>
        Task<HttpOperationResponse<object>> AmendTourWithHttpMessagesAsync(long id, TourRequest body, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Deletes the tour with identifier &lt;id&gt;
        /// </summary>
        Task<HttpOperationResponse<object>> DeleteTourWithHttpMessagesAsync(long id, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Get delivery time slots in order of availability and cost preference
        /// </summary>
        Task<HttpOperationResponse<object>> GetSlotsWithHttpMessagesAsync(string dispatcherId, GetSlotsRequest body, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Reserve a time slot in the specified tour
        /// </summary>
        Task<HttpOperationResponse<object>> SetSlotWithHttpMessagesAsync(string dispatcherId, ReservationRequest body, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Amends the reservation with identifier &lt;id&gt;
        /// </summary>
        Task<HttpOperationResponse<Error>> AmendReservationWithHttpMessagesAsync(long id, ReservationRequest body, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Cancels a reservation with identifier &lt;id&gt;
        /// </summary>
        Task<HttpOperationResponse<Error>> CancelReservationWithHttpMessagesAsync(long id, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Health of the service and its dependencies
        /// </summary>
        Task<HttpOperationResponse<Status>> HealthWithHttpMessagesAsync(Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
