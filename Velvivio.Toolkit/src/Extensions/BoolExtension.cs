/*
 * IsFalse returns the negation of the bool it is called on.
 */
namespace Velvivio.Toolkit.Extensions
{
    public static class BoolExtension
    {
        public static bool IsFalse(this bool value) => !value;
    }
}
