// Stand-in of the TalkingData analytics client: it only logs the events the game reports.
namespace Game.Statistics
{
    public class TalkingDataHelper
    {
        public void UserLogin(string accountId, string nickName, int level)
        {
            UnityEngine.Debug.Log(string.Format("[TalkingData] login {0} {1} {2}", accountId, nickName, level));
        }
    }
}
