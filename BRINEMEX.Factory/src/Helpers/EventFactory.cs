/*
 * Converts between filing results and generic event records, so results can be stored as events
 * and rebuilt later. CreateFrom(IFilingResult) packs a result's fields into the Name, Param, Array
 * and Description strings through ArraySeparator. ResultEvent reads those strings back from the
 * same positions. ResultSummary runs ResultEvent over each filerResult event, newest first. It
 * then picks, for each tax service, the latest successful result that matches its jurisdiction and
 * service name. Balances are written and read with the same en-GB culture so their text
 * round-trips.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BRINEMEX.Factory.Helpers;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Online;
using BRINEMEX.Utilities.Parsers;

namespace BRINEMEX.Factory.Helpers
{
    public static class EventFactory {
        /// <summary>
        /// Stamps a fresh id and the current UTC time; the optional strings stay null unless given.
        /// </summary>
        public static IEventData CreateNew(EventType type, EventStatus status, string name, string message = null, string param = null, string array = null, string desc = null) {
            return new EventData(Guid.NewGuid(), DateTime.UtcNow, type, status) {
                Name = name,
                Param = param,
                Array = array,
                Message = message,
                Description = desc
            };
        }

        /// <summary>
        /// Rebuilds an event with a known id and timestamp, such as one read back from storage;
        /// nothing is generated here.
        /// </summary>
        public static IEventData CreateFrom(Guid id, DateTime date, EventType type, EventStatus status, string name, string param, string array, string message, string desc) {
            return new EventData(id, date, type, status) {
                Name = name,
                Param = param,
                Array = array,
                Message = message,
                Description = desc
            };
        }

        /// <summary>
        /// The event takes the result's Transmitted time as its stamp, and gets Error status for
        /// any unsuccessful result.
        /// </summary>
        public static IEventData CreateFrom(IFilingResult result, decimal balance = decimal.Zero) {
            var _evt = new EventData(Guid.NewGuid(), result.Transmitted, EventType.filerResult, result.Success ? EventStatus.Succes : EventStatus.Error);
            // A zero argument means no override: with balance 0 the result's own Balance is
            // stored, so an explicit zero cannot replace a nonzero result balance.
            balance = balance == decimal.Zero ? result.Balance : balance;
            // Part order matters here. ResultEvent reads Name parts 0-2 as Name, Ident and Date,
            // Param parts 0-2 as Type, Jurisdiction and Service, and Description parts 0-4 as
            // Confirmation, Transaction, Hash, CVIndicator and Balance.
            _evt.Name = ArraySeparator.CreateArray(result.Name, result.Ident, result.Date);
            _evt.Param = ArraySeparator.CreateArray(result.Type.ToString(), result.Jurisdiction.ToString(), result.Service);
            _evt.Array = ArraySeparator.CreatePairs(result.ErrorCodes);
            _evt.Message = result.Message;
            // The balance is formatted with the en-GB culture so that parseArray, which parses
            // with the same culture, reads it back; for example, 1234.5 is written and read as the
            // same decimal.
            _evt.Description = ArraySeparator.CreateArray(result.Confirmation, result.Transaction, result.Hash, result.CVIndicator, balance.ToString(neutral));
            return _evt;
        }

        /// <summary>
        /// Shared by CreateFrom and parseArray; changing it would make balances written under the
        /// old culture parse differently.
        /// </summary>
        private static readonly CultureInfo neutral = CultureInfo.CreateSpecificCulture("en-GB");


        /// <summary>
        /// Inverse of CreateFrom(IFilingResult): rebuilds a result from an event's packed strings,
        /// leaving any field whose part is missing as null.
        /// </summary>
        public static IFilingResult ResultEvent(IEventData input) {
            var n = ArraySeparator.ReturnArray(input.Name);
            var p = ArraySeparator.ReturnArray(input.Param);
            var a = ArraySeparator.ReturnArray(input.Description);
            // Events with fewer than three param parts can't be rebuilt and yield null;
            // ResultSummary leaves them out of its results.
            if (p.Length < 3) {
                return null;
            }

            var _rslt = new xFilingResult();
            // When the second Param part is "T1135", the jurisdiction is fixed to CRA and the
            // service to T1135. The type is parsed only when the first part is non-empty.
            if (p[1] == "T1135") {
                if (p[0] != "") {
                    // Enum.Parse throws on a name that is not a FilingType member, unlike the
                    // TryParse fallbacks in the other branch.
                    _rslt.Type = (FilingType)Enum.Parse(typeof(FilingType), p[0]);
                }
                _rslt.Jurisdiction = FilingService.CRA;
                _rslt.Service = "T1135";
            } else {
                // Unparseable parts fall back to EFILE and CRA rather than failing.
                _rslt.Type = Enum.TryParse(p[0], out FilingType _type) ? _type : FilingType.EFILE;
                _rslt.Jurisdiction = Enum.TryParse(p[1], out FilingService _jur) ? _jur : FilingService.CRA;
                _rslt.Service = p[2];
                // A third Param part that parses as a decimal yields an empty Service instead; for
                // example, "12" gives Service "".
                if (parseArray(p, 2) != null) {
                    _rslt.Service = "";
                }
            }
  
            _rslt.Success = input.Status == EventStatus.Succes;
            _rslt.Transmitted = input.DateStamp;
            _rslt.Message = input.Message;
            _rslt.Name = n.Length > 0 ? n[0] : null;
            _rslt.Ident = n.Length > 1 ? n[1] : null;
            _rslt.Date = n.Length > 2 ? n[2] : null;
            _rslt.Confirmation = a.Length > 0 ? a[0] : null;
            _rslt.Transaction = a.Length > 1 ? a[1] : null;
            _rslt.Hash = a.Length > 2 ? a[2] : null;
            _rslt.CVIndicator = a.Length > 3 ? a[3] : null;
            // A missing or unparseable fifth Description part gives a balance of zero.
            _rslt.Balance = parseArray(a, 4).GetValueOrDefault();
            _rslt.ErrorCodes = new Dictionary<string, string>();
            var _dic = ArraySeparator.ReturnPairs(input.Array);
            foreach (var key in _dic.Keys) {
                _rslt.ErrorCodes.Add(key, _dic[key]);
            }

            // Snapshot links the rebuilt result back to the event it came from.
            _rslt.Snapshot = input.EventID;
            return _rslt;
        }

        /// <summary>
        /// Returns the element at ind as a decimal, or null when the array is too short or the text
        /// does not parse with NumberStyles.Any in the en-GB culture.
        /// </summary>
        private static decimal? parseArray(string[] arr, int ind) {
            var _dec = new decimal();
            if (arr.Length > ind) {
                if (decimal.TryParse(arr[ind], NumberStyles.Any, neutral, out _dec)) {
                    return _dec;
                }
            }

            return null;
        }

        /// <summary>
        /// Only filerResult events are used; the type argument is stored on the summary and does
        /// not filter results.
        /// </summary>
        public static IFilingSummary ResultSummary(IEnumerable<ITaxService> services, IEnumerable<IEventData> events, FilingType type) {
            var _rslt = new FilingSummary();
            // Events are sorted by DateStamp, newest first, and each result's Transmitted is taken
            // from DateStamp, so the summary list ends up in descending Transmitted order.
            var _evts = events.Where(q => q.Type == EventType.filerResult).OrderByDescending(q => q.DateStamp);
            foreach (var evt in _evts) {
                // Events with fewer than three Param parts give null and are left out of the
                // summary's results.
                var _res = ResultEvent(evt);
                if (_res != null)
                    _rslt.results.Add(_res);
            }

            _rslt.currentType = type;
            foreach (var service in services) {
                _rslt.currentServices.Add(service);
                // A service already present in successes, for example one listed twice, is still
                // added to currentServices but is not looked up again.
                if (!_rslt.successes.ContainsKey(service)) {
                    // Matches on jurisdiction, and on the service's Name against the result's
                    // Service string; a service with no successful result gets no entry.
                    var _succ = _rslt.GetResults
                        .OrderByDescending(q => q.Transmitted)
                        .FirstOrDefault(q => q.Success && q.Jurisdiction == service.Jurisdiction && q.Service == service.Name);
                    if (_succ != null)
                        _rslt.successes.Add(service, _succ);
                }
            }

            return _rslt;
        }
    }

    /// <summary>
    /// Event record whose identity, timestamp, type and status are fixed at construction; only the
    /// text fields can be set, and only from within this assembly.
    /// </summary>
    class EventData : IEventData
    {
        public EventData(Guid id, DateTime stamp, EventType type, EventStatus status) {
            eventID = id;
            dateStamp = stamp;
            this.type = type;
            this.status = status;
            Name = null;
            Param = null;
            Array = null;
            Message = null;
            Description = null;
        }

        private readonly Guid eventID;
        public Guid EventID => eventID;
        private readonly DateTime dateStamp;
        public DateTime DateStamp => dateStamp;
        private readonly EventType type;
        public EventType Type => type;
        private readonly EventStatus status;
        public EventStatus Status => status;
        public string Name { get; internal set; }
        public string Param { get; internal set; }
        public string Array { get; internal set; }
        public string Message { get; internal set; }
        public string Description { get; internal set; }
    }

    class FilingData : IFilingResult
    {
        public FilingData(FilingType type, FilingService jur, string service) {
            this.type = type;
            jurisdiction = jur;
            this.service = service;
            Balance = decimal.Zero;
            Snapshot = Guid.Empty;
            ErrorCodes = new Dictionary<string, string>();
            Stream = null;
        }

        private readonly FilingType type;
        public FilingType Type => type;
        private readonly FilingService jurisdiction;
        public FilingService Jurisdiction => jurisdiction;
        private readonly string service;
        public string Service => service;
        public string Name { get; internal set; }
        public string Ident { get; internal set; }
        public string Date { get; internal set; }
        public bool Success { get; internal set; }
        public DateTime Transmitted { get; internal set; }
        public string Message { get; internal set; }
        public string Confirmation { get; internal set; }
        public string Transaction { get; internal set; }
        public string Hash { get; internal set; }
        public string CVIndicator { get; internal set; }
        public IDictionary<string, string> ErrorCodes { get; private set; }
        public decimal Balance { get; internal set; }
        public Guid Snapshot { get; internal set; }
        public string Stream { get; internal set; }
    }

    /// <summary>
    /// Filled by ResultSummary; currentType starts as SNG until ResultSummary sets it.
    /// </summary>
    class FilingSummary : IFilingSummary
    {
        internal readonly List<IFilingResult> results = new List<IFilingResult>();
        internal readonly Dictionary<ITaxService, IFilingResult> successes = new Dictionary<ITaxService, IFilingResult>();
        internal FilingType currentType = FilingType.SNG;
        internal readonly List<ITaxService> currentServices = new List<ITaxService>();

        public IEnumerable<IFilingResult> GetResults => results;
        public IDictionary<ITaxService, IFilingResult> GetSuccesses => successes;
        public FilingType CurrentType => currentType;
        public IEnumerable<ITaxService> CurrentServices => currentServices;
    }
}
