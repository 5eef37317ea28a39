using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using NLog;
using System.Threading;

namespace DalneLia.LandeVan
{
    public static class RetryHelper
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        public static void DoAndRetryWhenFailed(Action action, TimeSpan? retryInterval = null, int maxAttemptCount = 5)
        {
            DoAndRetryWhenFailed<object>(() =>
            {
                action();
                return null; // return null while not an async Task to prevent from compile error. No syntax sugar for lambda statement targeting "Func<T>" and T needs to be explicit. ref:https://stackoverflow.com/questions/1193481/how-to-express-delegate-with-no-return-type-with-lambda-expression
            }, SetRetryIntervalWhenNotGiven(retryInterval), maxAttemptCount);
        }

        /// <summary>
        /// Do action and set the retry rules for progress if anything goes wrong. It takes continuous <paramref name="action"/> and throw <see cref="RetryException"/> at last if no one of  <paramref name="action"/> can be done.
        /// </summary>
        /// <typeparam name="T">Targeting return type</typeparam>
        /// <param name="action">Action that want to be done with continuous retry</param>
        /// <param name="retryInterval">Timespan interval of each retry when <paramref name="action"/> is failed to be done. Default value will be taken when setting <see langword="null"/>.</param>
        /// <param name="maxAttemptCount">Amount of action that wil retried for <paramref name="action"/></param>
        /// <returns>Value of targeting type passed into</returns>
        /// <exception cref="RetryException">Trow when can't complete passed in action with maximum action retry count.</exception>
        public static T DoAndRetryWhenFailed<T>(Func<T> action, TimeSpan? retryInterval = null, int maxAttemptCount = 5)
        {
            retryInterval = SetRetryIntervalWhenNotGiven(retryInterval);
            var exceptions = new List<Exception>(); // Prepare for general exception.
            int attempted = 0;
            for (; attempted < maxAttemptCount; attempted++)
            {
                _logger.Info("DoAndRetry action times:" + attempted);
                try
                {
                    return action(); // If no exception happened, then return the expected result.
                }

                catch (Exception ex)
                {
                    exceptions.Add(ex);
                    Thread.Sleep(retryInterval.Value);

                    continue;
                }
            }

            throw new RetryException(exceptions);
        }

        /// <summary>
        /// Do action and set the retry rules for progress if anything goes wrong. It takes continuous <paramref name="action"/> and throw <see cref="RetryException"/> at last if no one of  <paramref name="action"/> can be done.
        /// </summary>
        /// <param name="action">Action that want to be done with continuous retry</param>
        /// <param name="retryInterval">Timespan interval of each retry when <paramref name="action"/> is failed to be done. Default value will be taken when setting <see langword="null"/>.</param>
        /// <param name="maxAttemptCount">Amount of action that wil retried for <paramref name="action"/></param>
        /// <exception cref="RetryException">Trow when can't complete passed in action with maximum action retry count.</exception>
        public static async Task DoAndRetryWhenFailedAsync(Func<Task> action, TimeSpan? retryInterval = null, int maxAttemptCount = 5)
        {
            retryInterval = SetRetryIntervalWhenNotGiven(retryInterval);
            var exceptions = new List<Exception>(); // Prepare for general exception.

            int attempted = 0;
            while (attempted < maxAttemptCount)
            {
                _logger.Info("DoAndRetry action times:" + attempted);
                try
                {
                    await action();
                    return; // If no exception happened, then return the expected result.
                }

                catch (Exception ex)
                {
                    exceptions.Add(ex);
                    Thread.Sleep(retryInterval.Value);
                }

                attempted++;
            }

            throw new RetryException(exceptions);
        }

        private static TimeSpan? SetRetryIntervalWhenNotGiven(TimeSpan? retryInterval)
        {
            // Default Value.
            if (retryInterval == null)
            {
                retryInterval = new TimeSpan(0, 0, 0, 0, milliseconds: 1000);
            }

            return retryInterval;
        }
    }
}
