// Part of the launcher's screen stand-in: counts the app's HTTP requests in flight (through .NET's HttpClient
// diagnostics), so that waiting for the screen to settle also waits for the answers the app is fetching. A
// request open for longer than a long poll would be is not waited for.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Syriria.Launcher
{
    internal sealed class HttpActivity : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        private static readonly TimeSpan LongPoll = TimeSpan.FromSeconds(15);
        private static HttpActivity _instance;

        private readonly ConcurrentDictionary<Guid, Stopwatch> _open = new ConcurrentDictionary<Guid, Stopwatch>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private long _lastChange;

        public static HttpActivity Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new HttpActivity();
                    DiagnosticListener.AllListeners.Subscribe(_instance);
                }
                return _instance;
            }
        }

        public int InFlight => _open.Values.Count(w => w.Elapsed < LongPoll);

        public TimeSpan SinceLastChange => _clock.Elapsed - TimeSpan.FromTicks(System.Threading.Interlocked.Read(ref _lastChange));

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                listener.Subscribe(this, name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
            }
        }

        public void OnNext(KeyValuePair<string, object> value)
        {
            var id = value.Value?.GetType().GetProperty("LoggingRequestId")?.GetValue(value.Value) as Guid?;
            if (id == null)
            {
                return;
            }
            if (value.Key == "System.Net.Http.Request")
            {
                _open[id.Value] = Stopwatch.StartNew();
            }
            else
            {
                _open.TryRemove(id.Value, out _);
            }
            System.Threading.Interlocked.Exchange(ref _lastChange, _clock.Elapsed.Ticks);
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
