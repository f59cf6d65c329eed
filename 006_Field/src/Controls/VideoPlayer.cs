/*
 * A video view whose only member is a bindable Source, plus two source kinds (a URI or a path) and
 * a converter that turns a XAML string into one of them. The converter picks UriVideoSource for
 * absolute non-file URIs and PathVideoSource for everything else, passing the original string
 * through unchanged.
 */
using System;
using System.IO;
using Xamarin.Forms;

namespace Field.Controls
{
   public class VideoPlayer : View
   {
      public static readonly BindableProperty SourceProperty =
        BindableProperty.Create("Source", typeof(VideoSource), typeof(VideoPlayer), null, BindingMode.TwoWay);

      /// <summary>
      /// Lets XAML set Source as a plain string, which the converter below turns into a source
      /// object.
      /// </summary>
      [TypeConverter(typeof(VideoSourceConverter))]
      public VideoSource Source
      {
         get { return (VideoSource)GetValue(SourceProperty); }
         set { SetValue(SourceProperty, value); }
      }
   }

   [TypeConverter(typeof(VideoSourceConverter))]
   public abstract class VideoSource : Element
   {
      public static VideoSource FromUri(string uri)
      {
         return new UriVideoSource { Uri = uri };
      }

      /// <summary>
      /// Builds the same PathVideoSource type the converter uses for file URIs and relative paths.
      /// </summary>
      public static VideoSource FromResource(string path)
      {
         return new PathVideoSource { Path = path };
      }
   }

   public class UriVideoSource : VideoSource
   {
      public static readonly BindableProperty UriProperty =
        BindableProperty.Create("Uri", typeof(string), typeof(UriVideoSource), default(string), BindingMode.TwoWay);

      public string Uri
      {
         get { return (string)GetValue(UriProperty); }
         set { SetValue(UriProperty, value); }
      }
   }

   public class PathVideoSource : VideoSource
   {
      public static readonly BindableProperty PathProperty =
        BindableProperty.Create("Path", typeof(string), typeof(PathVideoSource), default(string), BindingMode.TwoWay);

      public string Path
      {
         get { return (string)GetValue(PathProperty); }
         set { SetValue(PathProperty, value); }
      }
   }

   public class VideoSourceConverter : TypeConverter
   {
      public override object ConvertFromInvariantString(string value)
      {
         if (!string.IsNullOrWhiteSpace(value))
         {
            Uri uri;
            // For example, an absolute http address becomes a UriVideoSource, while a file-scheme
            // URI or a relative string such as videos/clip.mp4 falls through to a path source.
            if (Uri.TryCreate(value, UriKind.Absolute, out uri) && uri.Scheme != "file")
               return VideoSource.FromUri(value);

            return VideoSource.FromResource(value);
         }

         // Null, empty or whitespace-only strings throw rather than yielding an empty source.
         throw new InvalidOperationException("Cannot convert null or whitespace to ImageSource");
      }
   }
}
