// Stands in for the cargo driver gateway server: the routes DeliverySlotsAPI calls, with tours, slots and reservations kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using DriverApp.Models;
using Microsoft.Rest;
using Newtonsoft.Json;

namespace DriverApp.Gateway
{
    /// <summary>
    /// HTTP server on 127.0.0.1: GET /tours/{dispatcherId}?from=&amp;to=, POST /tours, PUT and DELETE /tours/{id},
    /// POST /slots/{dispatcherId}, POST /reservations/{dispatcherId}, PUT and DELETE /reservations/{id}, GET /health.
    /// </summary>
    public class GatewayServer
    {
        private class RequestException : Exception
        {
            public readonly int Code;
            public RequestException(int code, string message) : base(message) { Code = code; }
        }

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            NullValueHandling = NullValueHandling.Ignore
        };
        private static readonly DateTime BuildDate = DateTime.UtcNow;

        private readonly Dictionary<long, Tour> _tours = new Dictionary<long, Tour>();
        private readonly object _lock = new object();
        private HttpListener _listener;
        private long _nextTourId = 1, _nextReservationId = 1;

        /// <summary>Where each request is logged (method, path, status), if set.</summary>
        public TextWriter Log { get; set; }

        public void Start(int port)
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string path = request.Url.AbsolutePath;
            int code = 200;
            object result;
            try
            {
                lock (_lock)
                {
                    result = Route(request.HttpMethod, path.Trim('/').Split('/'), request);
                }
            }
            catch (Exception ex)
            {
                code = ex is RequestException ? ((RequestException)ex).Code : ex is JsonException || ex is ValidationException ? 400 : 500;
                result = new Error(DateTime.UtcNow, code, ((HttpStatusCode)code).ToString(), ex.GetType().FullName, ex.Message, path);
            }
            if (Log != null)
            {
                Log.WriteLine("{0} {1} -> {2}", request.HttpMethod, request.Url.PathAndQuery, code);
            }
            context.Response.StatusCode = code;
            if (result != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result, Settings));
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            context.Response.Close();
        }

        private object Route(string method, string[] parts, HttpListenerRequest request)
        {
            string route = method + " " + parts[0] + (parts.Length > 1 ? " {}" : "");
            string arg = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : null;
            if (parts.Length <= 2)
            {
                switch (route)
                {
                    case "GET tours {}":
                        return ListTours(arg, Date(request.QueryString["from"], "from"), Date(request.QueryString["to"], "to"));
                    case "POST tours":
                        return CreateTour(Read<TourRequest>(request, b => b.Validate()));
                    case "PUT tours {}":
                        AmendTour(FindTour(Id(arg)), Read<TourRequest>(request, b => b.Validate()));
                        return null;
                    case "DELETE tours {}":
                        _tours.Remove(FindTour(Id(arg)).Id);
                        return null;
                    case "POST slots {}":
                        return GetSlots(arg, Read<GetSlotsRequest>(request, b => b.Validate()));
                    case "POST reservations {}":
                        return SetSlot(arg, Read<ReservationRequest>(request, b => b.Validate()));
                    case "PUT reservations {}":
                        AmendReservation(Id(arg), Read<ReservationRequest>(request, b => b.Validate()));
                        return null;
                    case "DELETE reservations {}":
                        CancelReservation(Id(arg));
                        return null;
                    case "GET health":
                        return Health(request);
                }
            }
            throw new RequestException(404, "No route " + method + " " + request.Url.AbsolutePath);
        }

        private IList<Tour> ListTours(string dispatcherId, DateTime from, DateTime to)
        {
            return _tours.Values.Where(t => t.DispatcherId == dispatcherId && t.Shift.Start < to && from < t.Shift.End)
                .OrderBy(t => t.Shift.Start).ToList();
        }

        private CreateTourOKResponse CreateTour(TourRequest body)
        {
            var tour = new Tour { Id = (int)_nextTourId++, WayPoints = new List<TripWayPoint>() };
            AmendTour(tour, body);
            _tours[tour.Id] = tour;
            return new CreateTourOKResponse(tour.Id);
        }

        /// <summary>Sets the tour from the request: its depot way points, first and last, are at the origin at the shift's ends.</summary>
        private void AmendTour(Tour tour, TourRequest body)
        {
            tour.VehicleId = body.VehicleId;
            tour.DispatcherId = body.DispatcherId;
            tour.Shift = body.Shift;
            tour.BreakTime = body.BreakTime;
            tour.Capacity = body.Capacity ?? new Dictionary<string, int?>();
            tour.Version++;
            var stops = tour.WayPoints.Where(w => w.WayPointID != null).ToList();
            stops.Insert(0, new TripWayPoint("depot", new TimeRange(body.Shift.Start, body.Shift.Start), null, body.Origin));
            stops.Add(new TripWayPoint("depot", new TimeRange(body.Shift.End, body.Shift.End), null, body.Origin));
            tour.WayPoints = stops;
        }

        private IList<Slot> GetSlots(string dispatcherId, GetSlotsRequest body)
        {
            var slots = new List<Slot>();
            foreach (var range in body.TimeSlots)
            {
                int overlaps;
                if (TourFor(dispatcherId, range, out overlaps) != null)
                {
                    slots.Add(new Slot(range.Start, range.End, Math.Min(overlaps, 2)));
                }
            }
            return slots.OrderBy(s => s.Cost).ThenBy(s => s.Start).ToList();
        }

        private SetSlotOKResponse SetSlot(string dispatcherId, ReservationRequest body)
        {
            long id = _nextReservationId++;
            Reserve(dispatcherId, id, body);
            return new SetSlotOKResponse(id);
        }

        private void AmendReservation(long id, ReservationRequest body)
        {
            var tour = FindTourOfReservation(id);
            int index = tour.WayPoints.IndexOf(tour.WayPoints.First(w => w.WayPointID == id));
            var wayPoint = CancelReservation(id);
            try
            {
                Reserve(tour.DispatcherId, id, body);
            }
            catch (RequestException)
            {
                tour.WayPoints.Insert(index, wayPoint);
                throw;
            }
        }

        /// <summary>Puts the reservation as a pickup way point, in time order, into the dispatcher's tour whose shift holds its slot.</summary>
        private void Reserve(string dispatcherId, long id, ReservationRequest body)
        {
            int overlaps;
            var tour = TourFor(dispatcherId, body.TimeSlot, out overlaps);
            if (tour == null)
            {
                throw new RequestException(400, "No tour of dispatcher " + dispatcherId + " holds the time slot");
            }
            var location = new Location(body.ToLocation.Latitude, body.ToLocation.Longitude) { Name = body.ToLocation.Name };
            var wayPoint = new TripWayPoint("pickup", body.TimeSlot, id, location, body.ServiceTime / 60, null, body.Constraints);
            int index = 1;
            while (index < tour.WayPoints.Count - 1 && tour.WayPoints[index].TimeSlot.Start <= body.TimeSlot.Start)
            {
                index++;
            }
            tour.WayPoints.Insert(index, wayPoint);
            tour.Version++;
        }

        /// <summary>The dispatcher's tour whose shift holds the slot, with the fewest reservations overlapping it, then the fewest stops.</summary>
        private Tour TourFor(string dispatcherId, TimeRange slot, out int overlaps)
        {
            Tour best = null;
            overlaps = int.MaxValue;
            foreach (var tour in _tours.Values.Where(t => t.DispatcherId == dispatcherId && t.Shift.Start <= slot.Start && slot.End <= t.Shift.End))
            {
                int count = tour.WayPoints.Count(w => w.WayPointID != null && w.TimeSlot.Start < slot.End && slot.Start < w.TimeSlot.End);
                if (count < overlaps || count == overlaps && tour.WayPoints.Count < best.WayPoints.Count)
                {
                    best = tour;
                    overlaps = count;
                }
            }
            return best;
        }

        private Status Health(HttpListenerRequest request)
        {
            return new Status("UP", new DependencyStatus("UP", "in-memory"), new DependencyStatus("UP", "in-process"),
                new ServiceStatus("UP", "cargo-driver-gateway", "1.0.0", BuildDate, false, "local", request.LocalEndPoint.Address.ToString()));
        }

        private TripWayPoint CancelReservation(long id)
        {
            var tour = FindTourOfReservation(id);
            var wayPoint = tour.WayPoints.First(w => w.WayPointID == id);
            tour.WayPoints.Remove(wayPoint);
            tour.Version++;
            return wayPoint;
        }

        private Tour FindTour(long id)
        {
            Tour tour;
            if (!_tours.TryGetValue(id, out tour))
            {
                throw new RequestException(404, "No tour " + id);
            }
            return tour;
        }

        private Tour FindTourOfReservation(long id)
        {
            var tour = _tours.Values.FirstOrDefault(t => t.WayPoints.Any(w => w.WayPointID == id));
            if (tour == null)
            {
                throw new RequestException(404, "No reservation " + id);
            }
            return tour;
        }

        private static long Id(string text)
        {
            long id;
            if (!long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
            {
                throw new RequestException(400, "Invalid id '" + text + "'");
            }
            return id;
        }

        private static DateTime Date(string text, string name)
        {
            DateTime date;
            if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date))
            {
                throw new RequestException(400, "Invalid or missing '" + name + "'");
            }
            return date;
        }

        /// <summary>Reads the JSON body; a missing body or one that fails Validate() is a bad request.</summary>
        private static T Read<T>(HttpListenerRequest request, Action<T> validate)
        {
            string json;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                json = reader.ReadToEnd();
            }
            T body = JsonConvert.DeserializeObject<T>(json, Settings);
            if (body == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "body");
            }
            validate(body);
            return body;
        }
    }
}
