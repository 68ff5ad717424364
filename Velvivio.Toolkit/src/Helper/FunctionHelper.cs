namespace Velvivio.Toolkit.Helper
{
    public static class FunctionHelper
    {
        /// <summary>
        /// Identity, for key selectors that use the element itself, e.g. DistinctBy(FunctionHelper.Id).
        /// </summary>
        public static T Id<T>(T value) => value;
    }
}
