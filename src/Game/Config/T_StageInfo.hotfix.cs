/*
 * Holds one stage row, and Init turns its flat reward and product columns into lookup tables. Npcs
 * gets the non-zero npc ids, bonusDic maps a bonus key to a list of {count, id} pairs, and
 * ProductDic maps a key to a float amount. Keys come from BonusType constants and from the
 * literals 5, 6 and 7, which pair the same columns in both dictionaries. Init must run once, after
 * the columns are filled, because Npcs is appended to rather than rebuilt.
 */
using System.Collections.Generic;

namespace Game.Config
{
    public class StageInfo
    {
        /// <summary>
        /// Filled by Init in npc_1, npc_2, npc_3 order; stays empty until Init runs.
        /// </summary>
        public List<int> Npcs = new List<int>();
        /// <summary>
        /// Each value is a list of two-int arrays laid out {count, id}; currency-style rewards use
        /// id 0.
        /// </summary>
        public Dictionary<int, List<int[]>> bonusDic = new Dictionary<int, List<int[]>>();
        public Dictionary<int, float> ProductDic = new Dictionary<int, float>();

        public StageInfo() { }

        public int id { get; set; }
        public int pre_id { get; set; }
        public int type { get; set; }
        public int sign { get; set; }
        public string process_desc { get; set; }
        public string name { get; set; }
        public string desc { get; set; }
        public int npc_1 { get; set; }
        public int npc_2 { get; set; }
        public int npc_3 { get; set; }
        public int reward_gem { get; set; }
        public int reward_money { get; set; }
        public int reward_exp_hero { get; set; }
        public int reward_exp_sect { get; set; }
        public int reward_soul { get; set; }
        public int reward_hero { get; set; }
        public string reward_item_id { get; set; }
        public string reward_item_num { get; set; }
        public int product_money { get; set; }
        public int product_exp_hero { get; set; }
        public float product_soul { get; set; }
        public int product_exp_sect { get; set; }
        public float product_glod { get; set; }
        public float product_gongfapoint { get; set; }
        public float product_card { get; set; }
        public int loot_id { get; set; }
        public int x_pos { get; set; }
        public int order { get; set; }


        public bool Init()
        {
            // Zero means no NPC in that slot; any other value, negative included, is kept.
            if (npc_1 != 0)
            {
                Npcs.Add(npc_1);
            }
            if (npc_2 != 0)
            {
                Npcs.Add(npc_2);
            }
            if (npc_3 != 0)
            {
                Npcs.Add(npc_3);
            }
            // Only positive amounts create a key, so a missing key means no such reward; each
            // assignment replaces any earlier list under that key.
            if (reward_gem > 0)
            {
                bonusDic[BonusType.Gem] =
                    new List<int[]>() { new int[] { reward_gem, 0 } };
            }
            if (reward_money > 0)
            {
                bonusDic[BonusType.Money] =
                    new List<int[]>() { new int[] { reward_money, 0 } };
            }
            if (reward_exp_hero > 0)
            {
                bonusDic[6] =
                    new List<int[]>() { new int[] { reward_exp_hero, 0 } };
            }
            if (reward_exp_sect > 0)
            {
                bonusDic[5] =
                    new List<int[]>() { new int[] { reward_exp_sect, 0 } };
            }
            if (reward_soul > 0)
            {
                bonusDic[7] =
                    new List<int[]>() { new int[] { reward_soul, 0 } };
            }
            // Here the count is fixed at 1 and the hero id goes in the second slot.
            if (reward_hero > 0)
            {
                bonusDic[BonusType.Hero] =
                    new List<int[]>() { new int[] { 1, reward_hero } };
            }
            // Item ids and counts are parallel '#'-separated strings, and no item entry is made if
            // the split lists differ in length. Example: ids [101, 102] with counts [3, 0] store
            // one pair {3, 101}, because zero counts are skipped. If every count is zero, the Item
            // key still holds an empty list.
            if (!string.IsNullOrEmpty(reward_item_id) && !string.IsNullOrEmpty(reward_item_num))
            {
                var ids = ConfigHelper.SplitToIntList(reward_item_id, '#');
                var nums = ConfigHelper.SplitToIntList(reward_item_num, '#');
                if (ids.Count == nums.Count)
                {
                    bonusDic[BonusType.Item] = new List<int[]>();
                    for (int i = 0; i < ids.Count; i++)
                    {
                        if (nums[i] > 0)
                        {
                            bonusDic[BonusType.Item].Add(new int[] { nums[i], ids[i] });
                        }
                    }
                }
            }

            // Product values are stored as floats, with int columns converted implicitly;
            // product_glod lands under the same Gem key that reward_gem uses in bonusDic.
            if (product_money > 0)
            {
                ProductDic[BonusType.Money] = product_money;
            }
            if (product_exp_hero > 0)
            {
                ProductDic[6] = product_exp_hero;
            }
            if (product_soul > 0)
            {
                ProductDic[7] = product_soul;
            }
            if (product_exp_sect > 0)
            {
                ProductDic[5] = product_exp_sect;
            }
            if (product_glod > 0)
            {
                ProductDic[BonusType.Gem] = product_glod;
            }
            if (product_gongfapoint > 0)
            {
                ProductDic[BonusType.GongfaPoint] = product_gongfapoint;
            }
            if (product_card > 0)
            {
                ProductDic[BonusType.DisbandCoin] = product_card;
            }
            return true;
        }
    }
}
