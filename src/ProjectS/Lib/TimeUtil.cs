/*
 * Millisecond lengths, each built from the one before; a day is 24×60×60×1000 = 86,400,000.
 */
namespace ProjectS.Lib
{
    public static class TimeUtil
    {
        public const long SECOND_MILLISECONDS = 1000L;
        public const long MINUTE_MILLISECONDS = 60 * SECOND_MILLISECONDS;
        public const long HOUR_MILLISECONDS = 60 * MINUTE_MILLISECONDS;
        public const long DAY_MILLISECONDS = 24 * HOUR_MILLISECONDS;
    }
}
