using System;
using System.Threading;
using System.Xml.Linq;

namespace BIMProxy
{
    /// <summary>
    /// A proxy client for long calls: a ten-minute timeout, and AllCompleted raised once every
    /// Begin call started on it (including those started from another call's callback) has
    /// finished, successfully or not.
    /// </summary>
    public class SlowProxyClient : ProxyClient
    {
        const int SlowTimeoutMilis = 600 * 1000;

        int _pending;

        public EventHandler AllCompleted { get; set; }

        public SlowProxyClient(string auth, int siteRightsID, string serviceurl) : base(auth, siteRightsID, serviceurl)
        {
            TimeoutMilis = SlowTimeoutMilis;
        }

        protected override void BeginCall<T>(CommandBuilder cb, Action<Exception, XElement> errorhandler, Action<T> callback)
        {
            Interlocked.Increment(ref _pending);
            base.BeginCall<T>(cb, (e, xe) =>
            {
                try
                {
                    errorhandler?.Invoke(e, xe);
                }
                finally
                {
                    CallDone();
                }
            }, result =>
            {
                try
                {
                    callback?.Invoke(result);
                }
                finally
                {
                    CallDone();
                }
            });
        }

        void CallDone()
        {
            if (Interlocked.Decrement(ref _pending) == 0)
            {
                AllCompleted?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
