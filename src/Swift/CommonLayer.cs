namespace Swift
{
    public static class CommonLayer
    {
        /// <summary>
        /// The server's clock and time zone, as the last relogin gave them.
        /// </summary>
        public static long ServerTime { get; private set; }
        public static long TimeZone { get; private set; }

        public static void SetServerTimeInfo(long serTime, long timeZone)
        {
            ServerTime = serTime;
            TimeZone = timeZone;
        }
    }
}
