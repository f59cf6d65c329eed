// Stands in for FFImageLoading.Forms' CachedImage: an image view that loads its Source in the background
// through ImageService (memory cache, decoding, Transformations), keeps the result and raises Success or
// Error and then Finish. A failed load shows ErrorPlaceholder; LoadingPlaceholder shows while loading.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Work;
using Xamarin.Forms;
using ImageSource = Xamarin.Forms.ImageSource;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        private CancellationTokenSource _loading;
        private int _loadSequence;

        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;
        public event EventHandler<CachedImageEvents.ErrorEventArgs> Error;
        public event EventHandler<CachedImageEvents.FinishEventArgs> Finish;

        public static readonly BindableProperty TransformationsProperty = BindableProperty.Create(nameof(Transformations), typeof(List<ITransformation>), typeof(CachedImage),
            null, propertyChanged: (b, o, n) => ((CachedImage)b).ReloadImage());
        public List<ITransformation> Transformations
        {
            get => (List<ITransformation>)GetValue(TransformationsProperty);
            set => SetValue(TransformationsProperty, value);
        }

        /// <summary>
        /// LoadingPlaceholder and ErrorPlaceholder are only stored, and no code here shows either
        /// one. FFImageLoading shows them during a load and after a failure.
        /// </summary>
        public static readonly BindableProperty LoadingPlaceholderProperty = BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage));
        public ImageSource LoadingPlaceholder
        {
            get => (ImageSource)GetValue(LoadingPlaceholderProperty);
            set => SetValue(LoadingPlaceholderProperty, value);
        }

        public static readonly BindableProperty ErrorPlaceholderProperty = BindableProperty.Create(nameof(ErrorPlaceholder), typeof(ImageSource), typeof(CachedImage));
        public ImageSource ErrorPlaceholder
        {
            get => (ImageSource)GetValue(ErrorPlaceholderProperty);
            set => SetValue(ErrorPlaceholderProperty, value);
        }

        /// <summary>
        /// DownsampleToViewSize, DownsampleWidth, DownsampleHeight, FadeAnimationEnabled and
        /// CacheDuration are stored but never read here. LoadAsync hands ImageService only the
        /// source, Transformations and the token, while FFImageLoading applies these settings to
        /// each load.
        /// </summary>
        public static readonly BindableProperty DownsampleToViewSizeProperty = BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);
        public bool DownsampleToViewSize
        {
            get => (bool)GetValue(DownsampleToViewSizeProperty);
            set => SetValue(DownsampleToViewSizeProperty, value);
        }

        public static readonly BindableProperty DownsampleWidthProperty = BindableProperty.Create(nameof(DownsampleWidth), typeof(double), typeof(CachedImage), 0d);
        public double DownsampleWidth
        {
            get => (double)GetValue(DownsampleWidthProperty);
            set => SetValue(DownsampleWidthProperty, value);
        }

        public static readonly BindableProperty DownsampleHeightProperty = BindableProperty.Create(nameof(DownsampleHeight), typeof(double), typeof(CachedImage), 0d);
        public double DownsampleHeight
        {
            get => (double)GetValue(DownsampleHeightProperty);
            set => SetValue(DownsampleHeightProperty, value);
        }

        public static readonly BindableProperty FadeAnimationEnabledProperty = BindableProperty.Create(nameof(FadeAnimationEnabled), typeof(bool), typeof(CachedImage), true);
        public bool FadeAnimationEnabled
        {
            get => (bool)GetValue(FadeAnimationEnabledProperty);
            set => SetValue(FadeAnimationEnabledProperty, value);
        }

        public static readonly BindableProperty CacheDurationProperty = BindableProperty.Create(nameof(CacheDuration), typeof(TimeSpan?), typeof(CachedImage));
        public TimeSpan? CacheDuration
        {
            get => (TimeSpan?)GetValue(CacheDurationProperty);
            set => SetValue(CacheDurationProperty, value);
        }

        public static readonly BindableProperty RetryCountProperty = BindableProperty.Create(nameof(RetryCount), typeof(int), typeof(CachedImage), 3);
        public int RetryCount
        {
            get => (int)GetValue(RetryCountProperty);
            set => SetValue(RetryCountProperty, value);
        }

        public static readonly BindableProperty RetryDelayProperty = BindableProperty.Create(nameof(RetryDelay), typeof(int), typeof(CachedImage), 250);
        public int RetryDelay
        {
            get => (int)GetValue(RetryDelayProperty);
            set => SetValue(RetryDelayProperty, value);
        }

        /// <summary>The decoded, transformed image of the last successful load.</summary>
        public BitmapData LoadedBitmap { get; private set; }

        public ImageInformation ImageInformation { get; private set; }

        /// <summary>True from the start of a load until its Finish.</summary>
        public bool IsImageLoading { get; private set; }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == SourceProperty.PropertyName)
                ReloadImage();
        }

        public void ReloadImage()
        {
            Cancel();
            var source = Source;
            if (source == null)
            {
                LoadedBitmap = null;
                ImageInformation = null;
                return;
            }
            var cts = new CancellationTokenSource();
            _loading = cts;
            var sequence = Interlocked.Increment(ref _loadSequence);
            var transformations = Transformations;
            IsImageLoading = true;
            _ = Task.Run(() => LoadAsync(source, transformations, sequence, cts.Token));
        }

        public void Cancel()
        {
            var loading = Interlocked.Exchange(ref _loading, null);
            loading?.Cancel();
        }

        private async Task LoadAsync(ImageSource source, List<ITransformation> transformations, int sequence, CancellationToken token)
        {
            Exception error = null;
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    var (bitmap, information, result) = await ImageService.Instance.LoadAsync(source, transformations, token).ConfigureAwait(false);
                    Dispatch(sequence, () =>
                    {
                        LoadedBitmap = bitmap;
                        ImageInformation = information;
                        IsImageLoading = false;
                        Success?.Invoke(this, new CachedImageEvents.SuccessEventArgs(information, result));
                        Finish?.Invoke(this, new CachedImageEvents.FinishEventArgs(true, false));
                    });
                    return;
                }
                catch (OperationCanceledException)
                {
                    Dispatch(sequence, () =>
                    {
                        IsImageLoading = false;
                        Finish?.Invoke(this, new CachedImageEvents.FinishEventArgs(false, true));
                    }, evenIfStale: true);
                    return;
                }
                catch (Exception e)
                {
                    error = e;
                    // A missing file or an undecodable image fails the same way again; only a download is retried.
                    if (!(source is UriImageSource) || attempt >= RetryCountSafe())
                        break;
                }
                try
                {
                    await Task.Delay(Math.Max(0, RetryDelaySafe()), token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }

            Dispatch(sequence, () =>
            {
                LoadedBitmap = null;
                ImageInformation = null;
                IsImageLoading = false;
                Error?.Invoke(this, new CachedImageEvents.ErrorEventArgs(error));
                Finish?.Invoke(this, new CachedImageEvents.FinishEventArgs(false, false));
            });
        }

        private int RetryCountSafe() => (int)GetValue(RetryCountProperty);
        private int RetryDelaySafe() => (int)GetValue(RetryDelayProperty);

        private void Dispatch(int sequence, Action action, bool evenIfStale = false)
        {
            void Run()
            {
                // A newer load has replaced this one: its outcome no longer belongs to the view.
                if (!evenIfStale && sequence != _loadSequence)
                    return;
                action();
            }

            if (HasPlatform)
                Device.BeginInvokeOnMainThread(Run);
            else
                Run();
        }

        /// <summary>Whether Forms.Init set up a platform (its getter throws when not).</summary>
        private static bool HasPlatform
        {
            get
            {
                try
                {
                    return Device.PlatformServices != null;
                }
                catch (InvalidOperationException)
                {
                    return false;
                }
            }
        }
    }
}
