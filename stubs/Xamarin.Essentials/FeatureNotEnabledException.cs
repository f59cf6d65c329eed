// Stands in for Xamarin.Essentials' FeatureNotEnabledException: a device feature is switched off.
using System;

namespace Xamarin.Essentials
{
    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException()
        {
        }

        public FeatureNotEnabledException(string message) : base(message)
        {
        }
    }
}
