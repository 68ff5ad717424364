namespace Velvivio.DataSource.Cache
{
    public static class Constant
    {
        /// <summary>
        /// Ids of the single-row tables, read by name
        /// </summary>
        public enum Database
        {
            TRAVEL_OPTIONS,
            CONNECTED_USER
        }
    }
}
