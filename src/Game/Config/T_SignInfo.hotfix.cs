/*
 * Holds one sign row mapping an id to a reward id.
 */
namespace Game.Config {
  public class SignInfo {
    public SignInfo() { }
    public int id { get; set; }
    public int reward_id { get; set; }
  }
}
