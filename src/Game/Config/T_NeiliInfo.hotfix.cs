/*
 * Holds one neili level row: a level id and three name texts, exp and exp_cycle, an item cost, an
 * added prop with its text, and drug and breath limits.
 */
namespace Game.Config {
  public class NeiliInfo {
    public NeiliInfo() { }
    public int id { get; set; }
    public int level_id { get; set; }
    public string level_name { get; set; }
    public string sub_level_name { get; set; }
    public string sub_level_progress_name { get; set; }
    public int exp { get; set; }
    public int exp_cycle { get; set; }
    public int item_id { get; set; }
    public int item_num { get; set; }
    public int add_prop { get; set; }
    public string add_prop_desc { get; set; }
    public int drug_limit { get; set; }
    public int breath_limit { get; set; }
  }
}
