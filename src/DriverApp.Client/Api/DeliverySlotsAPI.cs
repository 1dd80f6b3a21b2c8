/*
 * Each public operation checks its required arguments, runs the request model's own Validate,
 * builds a path relative to BaseUri and hands off to SendAsync, which does the one shared HTTP
 * round trip. The type parameter each operation passes decides how failures come back. Operations
 * typed object or Error can get an Error body on 400 or 404. Health, typed Status, cannot unless
 * Error is assignable to Status. Any other non-200 status throws. Request bodies and query dates
 * both go through SerializationSettings, so dates travel as ISO text in UTC. Responses are read
 * with DeserializationSettings. BaseUri is read at every send, so changing it redirects later
 * calls.
 */
using Microsoft.Rest;
using Microsoft.Rest.Serialization;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace DriverApp
{
    using Models;

    /// <summary>
    /// Client of the cargo driver gateway: tours, delivery slots and reservations.
    /// </summary>
    public partial class DeliverySlotsAPI : ServiceClient<DeliverySlotsAPI>, IDeliverySlotsAPI
    {
        /// <summary>
        /// The base URI of the service.
        /// </summary>
        public System.Uri BaseUri { get; set; }

        /// <summary>
        /// Gets or sets json serialization settings.
        /// </summary>
        public JsonSerializerSettings SerializationSettings { get; private set; }

        /// <summary>
        /// Gets or sets json deserialization settings.
        /// </summary>
        public JsonSerializerSettings DeserializationSettings { get; private set; }

        /// <summary>
        /// Initializes a new instance of the DeliverySlotsAPI class.
        /// </summary>
        /// <param name='baseUri'>
        /// Required. The base URI of the service.
        /// </param>
        /// <param name='handlers'>
        /// Optional. The delegating handlers to add to the http client pipeline.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when a required parameter is null
        /// </exception>
        public DeliverySlotsAPI(System.Uri baseUri, params DelegatingHandler[] handlers) : base(handlers)
        {
            // The base URI is needed by every request, so a null one is refused here rather than
            // at the first call.
            if (baseUri == null)
            {
                throw new System.ArgumentNullException("baseUri");
            }
            BaseUri = baseUri;
            // These settings format request bodies and also the date values put in query strings.
            // Null properties are left out of the JSON rather than sent as null.
            SerializationSettings = new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                NullValueHandling = NullValueHandling.Ignore,
                ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                ContractResolver = new ReadOnlyJsonContractResolver(),
                Converters = new List<JsonConverter> { new Iso8601TimeSpanConverter() }
            };
            // DateTimeZoneHandling.Utc makes every DateTime read from a response a UTC value,
            // which is why callers apply ToLocalTime before showing times.
            DeserializationSettings = new JsonSerializerSettings
            {
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                NullValueHandling = NullValueHandling.Ignore,
                ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                ContractResolver = new ReadOnlyJsonContractResolver(),
                Converters = new List<JsonConverter> { new Iso8601TimeSpanConverter() }
            };
        }

        /// <summary>
        /// Get all reserved time slots within a specified time period
        /// </summary>
        public Task<HttpOperationResponse<object>> ListToursWithHttpMessagesAsync(string dispatcherId, System.DateTime fromParameter, System.DateTime to, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The dispatcher id becomes a path segment, so it must be present. The dates are value
            // types and cannot be null.
            if (dispatcherId == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "dispatcherId");
            }
            List<string> _queryParameters = new List<string>();
            // SerializeObject of a DateTime gives a quoted JSON string. Trim strips the quotes,
            // leaving ISO text in UTC, and EscapeDataString then encodes the colons. For example,
            // 00:00 local in a UTC+1 zone is sent as 23:00 of the previous day with a Z suffix.
            _queryParameters.Add(string.Format("from={0}", System.Uri.EscapeDataString(SafeJsonConvert.SerializeObject(fromParameter, SerializationSettings).Trim('"'))));
            _queryParameters.Add(string.Format("to={0}", System.Uri.EscapeDataString(SafeJsonConvert.SerializeObject(to, SerializationSettings).Trim('"'))));
            // The id is escaped so that a slash or space in it stays inside one path segment. A
            // 200 body is read as IList<Tour>, and a 400 or 404 body as Error, because the result
            // type is object.
            return SendAsync<object>("GET", "tours/" + System.Uri.EscapeDataString(dispatcherId), _queryParameters, null, typeof(IList<Tour>), customHeaders, cancellationToken);
        }

        /// <summary>
        /// Reserve a time slot in the specified tour
        /// </summary>
        public Task<HttpOperationResponse<object>> CreateTourWithHttpMessagesAsync(TourRequest body, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (body == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "body");
            }
            // The model's own checks run before anything is sent, so an invalid body never reaches
            // the network.
            body.Validate();
            return SendAsync<object>("POST", "tours", null, body, typeof(CreateTourOKResponse), customHeaders, cancellationToken);
        }

        /// <summary>
        /// Amends the Tour with identifier &lt;id&gt;
        /// </summary>
        public Task<HttpOperationResponse<object>> AmendTourWithHttpMessagesAsync(long id, TourRequest body, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (body == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "body");
            }
            body.Validate();
            // No okType is given, so a 200 response leaves Body null even if the gateway sends
            // content.
            return SendAsync<object>("PUT", "tours/" + id, null, body, null, customHeaders, cancellationToken);
        }

        /// <summary>
        /// Deletes the tour with identifier &lt;id&gt;
        /// </summary>
        public Task<HttpOperationResponse<object>> DeleteTourWithHttpMessagesAsync(long id, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<object>("DELETE", "tours/" + id, null, null, null, customHeaders, cancellationToken);
        }

        /// <summary>
        /// Get delivery time slots in order of availability and cost preference
        /// </summary>
        public Task<HttpOperationResponse<object>> GetSlotsWithHttpMessagesAsync(string dispatcherId, GetSlotsRequest body, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (dispatcherId == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "dispatcherId");
            }
            if (body == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "body");
            }
            body.Validate();
            // The slots are requested with POST because the ranges and location travel in the body
            // rather than in the query.
            return SendAsync<object>("POST", "slots/" + System.Uri.EscapeDataString(dispatcherId), null, body, typeof(IList<Slot>), customHeaders, cancellationToken);
        }

        /// <summary>
        /// Reserve a time slot in the specified tour
        /// </summary>
        public Task<HttpOperationResponse<object>> SetSlotWithHttpMessagesAsync(string dispatcherId, ReservationRequest body, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (dispatcherId == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "dispatcherId");
            }
            if (body == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "body");
            }
            body.Validate();
            return SendAsync<object>("POST", "reservations/" + System.Uri.EscapeDataString(dispatcherId), null, body, typeof(SetSlotOKResponse), customHeaders, cancellationToken);
        }

        /// <summary>
        /// Amends the reservation with identifier &lt;id&gt;
        /// </summary>
        public Task<HttpOperationResponse<Error>> AmendReservationWithHttpMessagesAsync(long id, ReservationRequest body, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (body == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "body");
            }
            body.Validate();
            // With Error as the result type, a 200 gives a null Body and a 400 or 404 gives the
            // Error. A caller can therefore tell success by a null Body.
            return SendAsync<Error>("PUT", "reservations/" + id, null, body, null, customHeaders, cancellationToken);
        }

        /// <summary>
        /// Cancels a reservation with identifier &lt;id&gt;
        /// </summary>
        public Task<HttpOperationResponse<Error>> CancelReservationWithHttpMessagesAsync(long id, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<Error>("DELETE", "reservations/" + id, null, null, null, customHeaders, cancellationToken);
        }

        /// <summary>
        /// Health of the service and its dependencies
        /// </summary>
        public Task<HttpOperationResponse<Status>> HealthWithHttpMessagesAsync(Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // A 200 body is read as Status. Whether a 400 or 404 is returned or thrown depends on
            // Error being assignable to Status.
            return SendAsync<Status>("GET", "health", null, null, typeof(Status), customHeaders, cancellationToken);
        }

        /// <summary>
        /// Sends one operation's request and reads its response: 200 gives a body
        /// of <paramref name="okType"/> (none when null); 400 and 404 give an Error
        /// body where the operation can return one; any other status throws.
        /// </summary>
        private async Task<HttpOperationResponse<T>> SendAsync<T>(string method, string path, List<string> queryParameters, object body, System.Type okType, Dictionary<string, List<string>> customHeaders, CancellationToken cancellationToken)
        {
            // Construct URL
            var _baseUrl = BaseUri.AbsoluteUri;
            // The trailing slash makes the relative path resolve beneath the base path. If a base
            // ended in /api without the slash, resolving tours would replace the api segment and
            // drop it. With the slash the result ends in /api/tours.
            var _url = new System.Uri(new System.Uri(_baseUrl + (_baseUrl.EndsWith("/") ? "" : "/")), path).ToString();
            // The callers have already escaped each name=value pair, so they are only joined here.
            if (queryParameters != null && queryParameters.Count > 0)
            {
                _url += "?" + string.Join("&", queryParameters);
            }
            // Create HTTP transport objects
            var _httpRequest = new HttpRequestMessage();
            HttpResponseMessage _httpResponse = null;
            _httpRequest.Method = new HttpMethod(method);
            _httpRequest.RequestUri = new System.Uri(_url);
            // Set Headers
            if (customHeaders != null)
            {
                // A custom header replaces any existing header of the same name instead of adding
                // a second value. TryAddWithoutValidation accepts the values without checking
                // their format.
                foreach (var _header in customHeaders)
                {
                    if (_httpRequest.Headers.Contains(_header.Key))
                    {
                        _httpRequest.Headers.Remove(_header.Key);
                    }
                    _httpRequest.Headers.TryAddWithoutValidation(_header.Key, _header.Value);
                }
            }
            // Serialize Request
            string _requestContent = null;
            // Operations without a body, such as GET and DELETE, send no content and no content
            // type.
            if (body != null)
            {
                // The serialized text is kept so that a failure exception can carry the exact
                // request body.
                _requestContent = SafeJsonConvert.SerializeObject(body, SerializationSettings);
                _httpRequest.Content = new StringContent(_requestContent, System.Text.Encoding.UTF8);
                _httpRequest.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json; charset=utf-8");
            }
            // Send Request
            cancellationToken.ThrowIfCancellationRequested();
            // ConfigureAwait(false) lets the continuation run off the caller's synchronization
            // context.
            _httpResponse = await HttpClient.SendAsync(_httpRequest, cancellationToken).ConfigureAwait(false);
            int _statusCode = (int)_httpResponse.StatusCode;
            string _responseContent;
            try
            {
                // If cancellation or reading the body fails, both messages are disposed before
                // rethrowing, because no result will own them.
                cancellationToken.ThrowIfCancellationRequested();
                _responseContent = await _httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            catch
            {
                _httpRequest.Dispose();
                _httpResponse.Dispose();
                throw;
            }
            // An Error body is accepted only for 400 or 404, and only when T can hold an Error, as
            // object and Error can.
            bool _errorBody = (_statusCode == 400 || _statusCode == 404) && typeof(T).IsAssignableFrom(typeof(Error));
            // Only 200 counts as success. A 201 or 204 throws, just like a 500.
            if (_statusCode != 200 && !_errorBody)
            {
                // The wrappers keep the request text and response text for the caller after the
                // original messages are disposed below.
                var ex = new HttpOperationException(string.Format("Operation returned an invalid status code '{0}'", _httpResponse.StatusCode));
                ex.Request = new HttpRequestMessageWrapper(_httpRequest, _requestContent);
                ex.Response = new HttpResponseMessageWrapper(_httpResponse, _responseContent);
                _httpRequest.Dispose();
                _httpResponse.Dispose();
                throw ex;
            }
            // Create Result
            var _result = new HttpOperationResponse<T>();
            // On success the request and response are not disposed here. They pass to the caller
            // through the result.
            _result.Request = _httpRequest;
            _result.Response = _httpResponse;
            // Deserialize Response
            System.Type _bodyType = _errorBody ? typeof(Error) : okType;
            // An empty response leaves Body at its default, which is null for these result types.
            if (_bodyType != null && !string.IsNullOrEmpty(_responseContent))
            {
                try
                {
                    _result.Body = (T)JsonConvert.DeserializeObject(_responseContent, _bodyType, DeserializationSettings);
                }
                catch (JsonException ex)
                {
                    _httpRequest.Dispose();
                    _httpResponse.Dispose();
                    // A malformed JSON body surfaces as a SerializationException that carries the
                    // raw text for diagnosis.
                    throw new SerializationException("Unable to deserialize the response.", _responseContent, ex);
                }
            }
            return _result;
        }
    }
}
