/*
 * Holds one expectation row with name, desc, reward, unlock and finish condition, time and sort
 * columns, plus a set of int state codes.
 */
namespace Game.Config {
  public class ExpectInfo {
    public ExpectInfo() { }
    public int id { get; set; }
    public string name { get; set; }
    public string desc { get; set; }
    public int reward { get; set; }
    public int conditionunlock { get; set; }
    public int conditionfinish { get; set; }
    public int time { get; set; }
    public int sort { get; set; }
  }
  /// <summary>
  /// States are int constants 0 to 4 in the order Lock, Unlock, Done, Receive, Expire; no other int
  /// has a name here.
  /// </summary>
  public class ExpectStateDefine {
    public const int Lock = 0;
    public const int Unlock = 1;
    public const int Done = 2;
    public const int Receive = 3;
    public const int Expire = 4;
  }
}
