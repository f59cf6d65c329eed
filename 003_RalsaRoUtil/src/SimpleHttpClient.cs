/*
 * Wraps one HttpClient, sent with a no-cache header and a fixed User-Agent, and exposes
 * callback-style downloads. DownloadMemoryAsync fetches several URLs in parallel into memory
 * streams and reports one combined success or the first error. It signals a wait handle once all
 * requests have finished. DownloadStreamAsync hands a response stream to a callback and can retry
 * after a delay. After Dispose the client reference is null and each request method throws.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using System.IO;
using System.Threading;
using System.Net.Http.Headers;
using System.Collections.Generic;
using System.Linq;

namespace RalsaRo.Util
{
    public class SimpleHttpClient : IDisposable
    {
        /// <summary>
        /// Thrown from a DownloadStreamAsync success handler to mark the failure as retryable; any
        /// other exception from the handler goes straight to the error handler.
        /// </summary>
        public class DownloadFailureAllowRetryException : Exception
        {
            public DownloadFailureAllowRetryException(string msg) : base(msg)
            {
            }
        };


        /// <summary>
        /// A repeated call does nothing more, because client is already null; the finalizer also
        /// calls this.
        /// </summary>
        public void Dispose()
        {
            client?.Dispose();
            client = null;
        }

        private HttpClient client = new HttpClient()
        {
            DefaultRequestHeaders =
            {
                CacheControl = new CacheControlHeaderValue { NoCache = true }
            }
        };

        public int TimeoutMS = 10000; // Default to 10 seconds

        public SimpleHttpClient()
        {
            client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "Calbedex.example");
        }

        ~SimpleHttpClient()
        {
            Dispose();
        }

        public void CancelPendingRequests()
        {
            if (client == null)
                throw new Exception("HttpClient has been disposed");
            client.CancelPendingRequests();
        }

        /// <summary>
        /// An AggregateException is flattened so nested aggregates become one level, and callers
        /// then pass on its InnerException, the first inner error. Any other exception is unwrapped
        /// one level when it has an inner exception.
        /// </summary>
        private Exception Flatten(Exception e)
        {
            if (e is AggregateException ae)
                return ae.Flatten();
            return e.InnerException ?? e;
        }

        /// <summary>
        /// The action continuation is called in the thread where the work items finishes, so the action awaiting must be ensured to be thread safe in the client logic
        /// </summary>
        public WaitHandle DownloadMemoryAsync(IEnumerable<string> urls, bool disposeStreams, Action<MemoryStream[]> successHandler, Action<Exception> errorHandler)
        {
            if (client == null)
                throw new Exception("HttpClient has been disposed");
            // urls is enumerated twice, here and in the loop, so it must yield the same sequence
            // both times. With no URLs no continuation runs and the handle is never set.
            var count = urls.Count();
            var streams = new MemoryStream[count];
            var errorlock = new object();
            var error = false;
            var remaining = count;
            var current = 0;
            var handle = new EventWaitHandle(false, EventResetMode.ManualReset);
            foreach (var _url in urls)
            {
                // Each request writes only its own slot, so results keep URL order whatever order
                // the requests complete in.
                var localidx = current++;
                var url = _url;
                client.GetByteArrayAsync(url).ContinueWith(bytetask =>
                  {
                      try
                      {
                          if (bytetask.Exception != null)
                              throw Flatten(bytetask.Exception);
                          if (!error)
                          {
                              var data = bytetask.Result;
                              streams[localidx] = new MemoryStream(data);
                          }
                      }
                      catch (Exception e)
                      {
                          // The lock and flag make errorHandler run for the first failure only;
                          // later failures are dropped.
                          lock (errorlock)
                          {
                              if (!error)
                              {
                                  error = true;
                                  try
                                  {
                                      errorHandler?.Invoke(e.InnerException ?? e);
                                  }
                                  catch
                                  {

                                  }
                              }
                          }
                      }
                      finally
                      {
                          // Only the last continuation to finish reaches zero, so success, the
                          // handle signal and stream disposal happen once, after every request has
                          // completed or failed. With disposeStreams the streams are disposed
                          // right after the handle is set, so they are only usable inside
                          // successHandler.
                          if (Interlocked.Decrement(ref remaining) == 0)
                          {
                              if (!error)
                              {
                                  try
                                  {
                                      successHandler(streams);
                                  }
                                  catch (Exception e)
                                  {
                                      try
                                      {
                                          errorHandler?.Invoke(e.InnerException ?? e);
                                      }
                                      catch
                                      {

                                      }
                                  }
                              }
                              handle.Set();
                              if (disposeStreams)
                              {
                                  foreach (var s in streams)
                                  {
                                      s?.Dispose();
                                  }
                              }
                          }
                      }
                  });
            }
            return handle;
        }
        /// <summary>
        /// The action continuation is called in the thread where the work items finishes, so the action awaiting must be ensured to be thread safe in the client logic
        /// </summary>
        public WaitHandle DownloadMemoryAsync(string url, bool disposeStreams, Action<MemoryStream> successHandler, Action<Exception> errorHandler)
        {
            // Wraps the URL in a one-element array and unpacks the single stream for the handler.
            return DownloadMemoryAsync(new string[] { url }, disposeStreams, (streams) => successHandler(streams[0]), errorHandler);
        }

        /// <summary>
        /// The action continuation is called in the thread where the work items finishes, so the action awaiting must be ensured to be thread safe in the client logic
        /// </summary>
        public Task DownloadStreamAsync(string url, Action<Stream> successHandler, Action<Exception> errorHandler, int retries = 0)
        {
            if (client == null)
                throw new Exception("HttpClient has been disposed");
            return client.GetStreamAsync(url).ContinueWith(streamtask =>
            {
                // Network and request errors keep canRetry true. Once the handler starts it
                // becomes false, so only a DownloadFailureAllowRetryException from the handler
                // re-enables a retry.
                var canRetry = true;
                try
                {
                    if (streamtask.Exception != null)
                        throw Flatten(streamtask.Exception);
                    var stream = streamtask.Result;
                    try
                    {
                        canRetry = false;
                        successHandler(stream);
                    }
                    catch (DownloadFailureAllowRetryException)
                    {
                        canRetry = true;
                        throw;
                    }
                    finally
                    {
                        // The response stream is disposed as soon as the handler returns or
                        // throws, so the handler must finish reading it synchronously.
                        stream.Dispose();
                    }
                }
                catch (Exception e)
                {
                    try
                    {
                        // A retry blocks this continuation thread for one second, then starts a
                        // new request whose task is not awaited, so the returned task completes
                        // before the retry does. With retries = 2 there are at most three
                        // attempts, and errorHandler runs only after the last one fails.
                        if (retries > 0 && canRetry)
                        {
                            Task.Delay(1000).Wait();
                            DownloadStreamAsync(url,
                                                successHandler: successHandler,
                                                errorHandler: errorHandler,
                                                retries: retries - 1);
                        }
                        else
                        {
                            errorHandler?.Invoke(e);
                        }
                    }
                    catch
                    {

                    }
                }
            });
        }
    }
}
