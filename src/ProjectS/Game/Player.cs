using UnityEngine;

namespace ProjectS.Game
{
    /// <summary>
    /// The account of this device. The login screen's test field may put another id in its place.
    /// </summary>
    public class Player
    {
        public static readonly Player Instance = new Player();

        public string PlayerID { get; set; }

        public string NickName
        {
            get { return PlayerMgr.Instance.Player.Profile.NickName; }
        }

        private Player()
        {
            PlayerID = SystemInfo.deviceUniqueIdentifier;
        }
    }
}
