namespace ProjectS.Game
{
    public class GameTime
    {
        public static readonly GameTime Instance = new GameTime();

        /// <summary>
        /// The server's time zone, as the login reply gives it.
        /// </summary>
        public string ServerTime { get; private set; }

        public void SetServerTime(string serverTime)
        {
            ServerTime = serverTime;
        }
    }
}
