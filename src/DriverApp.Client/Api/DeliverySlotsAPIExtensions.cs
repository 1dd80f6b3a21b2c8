using Microsoft.Rest;
using System.Threading;
using System.Threading.Tasks;

namespace DriverApp
{
    using Models;

    /// <summary>
    /// Extension methods for DeliverySlotsAPI.
    /// </summary>
    public static class DeliverySlotsAPIExtensions
    {
            /// <summary>
            /// Get all reserved time slots within a specified time period
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='dispatcherId'>
            /// Unique ID for a dispatcher client
            /// </param>
            /// <param name='fromParameter'>
            /// Start time for time period
            /// </param>
            /// <param name='to'>
            /// End time for time period
            /// </param>
            public static object ListTours(this IDeliverySlotsAPI operations, string dispatcherId, System.DateTime fromParameter, System.DateTime to)
            {
                // Blocks the caller until the request completes. Starting the call on
                // TaskScheduler.Default runs it on a pool thread, so waiting here does not depend
                // on the caller's synchronization context being free. Unwrap turns the nested
                // Task<Task<object>> into Task<object>. GetAwaiter().GetResult() rethrows the
                // original exception rather than an AggregateException. The sync form takes no
                // token and cannot be cancelled.
                return Task.Factory.StartNew(s => ((IDeliverySlotsAPI)s).ListToursAsync(dispatcherId, fromParameter, to), operations, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default).Unwrap().GetAwaiter().GetResult();
            }

            /// <summary>
            /// Get all reserved time slots within a specified time period
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='dispatcherId'>
            /// Unique ID for a dispatcher client
            /// </param>
            /// <param name='fromParameter'>
            /// Start time for time period
            /// </param>
            /// <param name='to'>
            /// End time for time period
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<object> ListToursAsync(this IDeliverySlotsAPI operations, string dispatcherId, System.DateTime fromParameter, System.DateTime to, CancellationToken cancellationToken = default(CancellationToken))
            {
                // Null means no custom headers. ConfigureAwait(false) resumes off the caller's
                // context, which the blocking wrapper above relies on. The using block disposes
                // the HTTP response once the body has been taken from it.
                using (var _result = await operations.ListToursWithHttpMessagesAsync(dispatcherId, fromParameter, to, null, cancellationToken).ConfigureAwait(false))
                {
                    // Body is typed object, so callers must check or cast its runtime type before
                    // use.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Reserve a time slot in the specified tour
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='body'>
            /// Reservation request object
            /// </param>
            public static object CreateTour(this IDeliverySlotsAPI operations, TourRequest body)
            {
                // Same blocking pattern as ListTours. Only operations goes through the state
                // argument; body is captured by the lambda.
                return Task.Factory.StartNew(s => ((IDeliverySlotsAPI)s).CreateTourAsync(body), operations, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default).Unwrap().GetAwaiter().GetResult();
            }

            /// <summary>
            /// Reserve a time slot in the specified tour
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='body'>
            /// Reservation request object
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<object> CreateTourAsync(this IDeliverySlotsAPI operations, TourRequest body, CancellationToken cancellationToken = default(CancellationToken))
            {
                // The response is disposed after Body is read. The returned object is untyped, as
                // in ListToursAsync.
                using (var _result = await operations.CreateTourWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

            /// <summary>
            /// Amends the Tour with identifier &lt;id&gt;
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='id'>
            /// Reservation ID
            /// </param>
            /// <param name='body'>
            /// Reservation amend payload
            /// </param>
            public static object AmendTour(this IDeliverySlotsAPI operations, long id, TourRequest body)
            {
                // Same blocking pattern as ListTours. id and body are captured by the lambda.
                return Task.Factory.StartNew(s => ((IDeliverySlotsAPI)s).AmendTourAsync(id, body), operations, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default).Unwrap().GetAwaiter().GetResult();
            }

            /// <summary>
            /// Amends the Tour with identifier &lt;id&gt;
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='id'>
            /// Reservation ID
            /// </param>
            /// <param name='body'>
            /// Reservation amend payload
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<object> AmendTourAsync(this IDeliverySlotsAPI operations, long id, TourRequest body, CancellationToken cancellationToken = default(CancellationToken))
            {
                // Null headers, and the response is disposed once Body is taken.
                using (var _result = await operations.AmendTourWithHttpMessagesAsync(id, body, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

            /// <summary>
            /// Deletes the tour with identifier &lt;id&gt;
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='id'>
            /// The ID of the tour to be deleted
            /// </param>
            public static object DeleteTour(this IDeliverySlotsAPI operations, long id)
            {
                // Same blocking pattern as ListTours, with no way to cancel.
                return Task.Factory.StartNew(s => ((IDeliverySlotsAPI)s).DeleteTourAsync(id), operations, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default).Unwrap().GetAwaiter().GetResult();
            }

            /// <summary>
            /// Deletes the tour with identifier &lt;id&gt;
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='id'>
            /// The ID of the tour to be deleted
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<object> DeleteTourAsync(this IDeliverySlotsAPI operations, long id, CancellationToken cancellationToken = default(CancellationToken))
            {
                // The delete result is returned as an untyped Body, which the caller must inspect.
                using (var _result = await operations.DeleteTourWithHttpMessagesAsync(id, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

            /// <summary>
            /// Get delivery time slots in order of availability and cost
            /// preference
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='dispatcherId'>
            /// Unique ID for a dispatcher client
            /// </param>
            /// <param name='body'>
            /// Slot object collection
            /// </param>
            public static object GetSlots(this IDeliverySlotsAPI operations, string dispatcherId, GetSlotsRequest body)
            {
                // Same blocking pattern as ListTours.
                return Task.Factory.StartNew(s => ((IDeliverySlotsAPI)s).GetSlotsAsync(dispatcherId, body), operations, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default).Unwrap().GetAwaiter().GetResult();
            }

            /// <summary>
            /// Get delivery time slots in order of availability and cost
            /// preference
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='dispatcherId'>
            /// Unique ID for a dispatcher client
            /// </param>
            /// <param name='body'>
            /// Slot object collection
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<object> GetSlotsAsync(this IDeliverySlotsAPI operations, string dispatcherId, GetSlotsRequest body, CancellationToken cancellationToken = default(CancellationToken))
            {
                // body is passed through without calling Validate here.
                using (var _result = await operations.GetSlotsWithHttpMessagesAsync(dispatcherId, body, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

            /// <summary>
            /// Reserve a time slot in the specified tour
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='dispatcherId'>
            /// Unique ID for a dispatcher client
            /// </param>
            /// <param name='body'>
            /// Reservation request object
            /// </param>
            public static object SetSlot(this IDeliverySlotsAPI operations, string dispatcherId, ReservationRequest body)
            {
                // Same blocking pattern as ListTours.
                return Task.Factory.StartNew(s => ((IDeliverySlotsAPI)s).SetSlotAsync(dispatcherId, body), operations, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default).Unwrap().GetAwaiter().GetResult();
            }

            /// <summary>
            /// Reserve a time slot in the specified tour
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='dispatcherId'>
            /// Unique ID for a dispatcher client
            /// </param>
            /// <param name='body'>
            /// Reservation request object
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<object> SetSlotAsync(this IDeliverySlotsAPI operations, string dispatcherId, ReservationRequest body, CancellationToken cancellationToken = default(CancellationToken))
            {
                // The returned Body is untyped, as with the other reservation calls.
                using (var _result = await operations.SetSlotWithHttpMessagesAsync(dispatcherId, body, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

            /// <summary>
            /// Amends the reservation with identifier &lt;id&gt;
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='id'>
            /// Reservation ID
            /// </param>
            /// <param name='body'>
            /// Reservation amend payload
            /// </param>
            public static Error AmendReservation(this IDeliverySlotsAPI operations, long id, ReservationRequest body)
            {
                // Same blocking pattern, but this call's result is typed as Error.
                return Task.Factory.StartNew(s => ((IDeliverySlotsAPI)s).AmendReservationAsync(id, body), operations, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default).Unwrap().GetAwaiter().GetResult();
            }

            /// <summary>
            /// Amends the reservation with identifier &lt;id&gt;
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='id'>
            /// Reservation ID
            /// </param>
            /// <param name='body'>
            /// Reservation amend payload
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<Error> AmendReservationAsync(this IDeliverySlotsAPI operations, long id, ReservationRequest body, CancellationToken cancellationToken = default(CancellationToken))
            {
                // Body is typed Error here, so no cast is needed.
                using (var _result = await operations.AmendReservationWithHttpMessagesAsync(id, body, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

            /// <summary>
            /// Cancels a reservation with identifier &lt;id&gt;
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='id'>
            /// Reservation ID
            /// </param>
            public static Error CancelReservation(this IDeliverySlotsAPI operations, long id)
            {
                // Same blocking pattern as ListTours; the result is typed Error.
                return Task.Factory.StartNew(s => ((IDeliverySlotsAPI)s).CancelReservationAsync(id), operations, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default).Unwrap().GetAwaiter().GetResult();
            }

            /// <summary>
            /// Cancels a reservation with identifier &lt;id&gt;
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='id'>
            /// Reservation ID
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<Error> CancelReservationAsync(this IDeliverySlotsAPI operations, long id, CancellationToken cancellationToken = default(CancellationToken))
            {
                // Null headers, and the response is disposed after Body is read.
                using (var _result = await operations.CancelReservationWithHttpMessagesAsync(id, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static Status Health(this IDeliverySlotsAPI operations)
            {
                // Same blocking pattern, with no request parameters.
                return Task.Factory.StartNew(s => ((IDeliverySlotsAPI)s).HealthAsync(), operations, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default).Unwrap().GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<Status> HealthAsync(this IDeliverySlotsAPI operations, CancellationToken cancellationToken = default(CancellationToken))
            {
                // Takes only headers and a token; the result is typed Status.
                using (var _result = await operations.HealthWithHttpMessagesAsync(null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }
    }
}
