using System;
using Common.Models;

namespace Common.Utilities
{
    /// <summary>
    /// Decides when to ask the user to rate the app: after enough starts, once the weighted usage
    /// score (<see cref="ComputeScore"/>) reaches <see cref="MinimumScore"/>, and never again
    /// once the user has answered. Each count is saved as it changes.
    /// </summary>
    public abstract class AppRater<T> where T : AppRaterData
    {
        /// <summary>
        /// The prompt never shows before the app has been started this many times.
        /// </summary>
        public const int MinimumLaunchCount = 3;

        public static readonly TimeSpan RemindLaterDelay = TimeSpan.FromDays(14);

        public T Data { get; }

        protected abstract int MinimumScore { get; }

        protected AppRater(T data)
        {
            Data = data;
        }

        public abstract int ComputeScore();

        public virtual bool ShouldShowRatingPopup()
        {
            if (Data.ReviewReady)
                return true;
            if (Data.HasResponded)
                return false;
            if (Data.RemindAfter.HasValue && DateTime.Now < Data.RemindAfter.Value)
                return false;
            return Data.LaunchCount >= MinimumLaunchCount && ComputeScore() >= MinimumScore;
        }

        private void Count(Action<T> count)
        {
            count(Data);
            Data.Save();
        }

        public void AppLaunched() => Count(d => d.LaunchCount++);
        public void ReportOpened() => Count(d => d.ReportsOpened++);
        public void RegistrationSent() => Count(d => d.RegistrationSentCount++);
        public void RegistrationOpened() => Count(d => d.RegistrationOpenedCount++);
        public void PhotoTaken() => Count(d => d.PhotoTakenCount++);
        public void BimActionPerformed() => Count(d => d.BimActionCount++);
        public void BoxActionPerformed() => Count(d => d.BoxActionCount++);
        public void ActivityActionPerformed() => Count(d => d.ActivityActionCount++);
        public void MorePageActionPerformed() => Count(d => d.MorePageActionCount++);

        /// <summary>
        /// Shows the prompt from now on, whatever the counts (super-admin test).
        /// </summary>
        public void SetAppReviewReady() => Count(d => d.ReviewReady = true);

        /// <summary>
        /// The user rated the app or declined: the prompt is done with.
        /// </summary>
        public void SetResponded() => Count(d => { d.HasResponded = true; d.ReviewReady = false; });

        /// <summary>
        /// The user asked to be reminded later.
        /// </summary>
        public void RemindLater() => Count(d => { d.RemindAfter = DateTime.Now + RemindLaterDelay; d.ReviewReady = false; });
    }
}
