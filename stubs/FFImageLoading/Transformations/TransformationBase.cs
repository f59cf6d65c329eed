// Stands in for FFImageLoading.Transformations' TransformationBase: the key and the pixel work of a transformation.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public abstract class TransformationBase : ITransformation
    {
        public abstract string Key { get; }

        public BitmapData Transform(BitmapData bitmap, string path, ImageSource source, bool isPlaceholder, string key)
        {
            return bitmap == null ? null : Transform(bitmap);
        }

        protected abstract BitmapData Transform(BitmapData bitmap);
    }
}
