/*
 * Holds the int condition for one skill tree floor.
 */
namespace Game.Config {
  public class SkillTreeFloorInfo {
    public SkillTreeFloorInfo() { }
    public int floor { get; set; }
    public int condition { get; set; }
  }
}
