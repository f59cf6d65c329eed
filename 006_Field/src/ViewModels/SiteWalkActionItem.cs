/*
 * Wraps a captured site-walk action for list display, formatting its creation time in the user's
 * culture and tracking whether its error is resolved.
 */
using Common.Utilities;
using Common.ViewModels;
using System;
using Field.Caching.Synchronization;

namespace Field.ViewModels
{
    public class SiteWalkActionItem : BindableViewModel
    {

        string _Created;
        public string Created
        {
            get => _Created;
            set { _Created = value; OnPropertyChanged("Created"); }
        }

        bool _IsFixed;
        public bool IsFixed
        {
            get => _IsFixed;
            set { _IsFixed = value; OnPropertyChanged("IsFixed"); }
        }

        /// <summary>
        /// Only the IMU error type counts as needing a fix; other error types leave IsFixed false
        /// but return false here.
        /// </summary>
        public bool HasErrorThatNeedsFixing => Action.ErrorType == CaptureSiteWalkError.IMU;

        public CaptureSiteWalkAction Action;

        public SiteWalkActionItem(CaptureSiteWalkAction action)
        {
            Action = action;
            // An action with no error type starts out as fixed.
            IsFixed = !action.ErrorType.HasValue;
            // The format pattern itself is passed through L.T before formatting.
            Created = DateUtilities.ToStringUserCulture(action.Created, L.T("dateformat", "MMM d yyyy, h:mm tt"));
        }

    }
}
