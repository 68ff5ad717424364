// Stand-in for FFImageLoading's RoundedTransformation: the app only creates one to keep the type linked; the host draws no images.
namespace FFImageLoading.Transformations
{
    public class RoundedTransformation
    {
    }
}
