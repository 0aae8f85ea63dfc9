/*
 * Holds one trial row. Init splits require_category on '#' into Categories and copies positive
 * product columns into ProductDic, using the same BonusType keys StageInfo uses for money, glod,
 * gongfapoint and card. Categories stays null until Init runs.
 */
using System.Collections.Generic;

namespace Game.Config
{
    public class TrialInfo
    {
        public TrialInfo() { }

        public int id { get; set; }
        public int require_rank { get; set; }
        public int require_rank_num { get; set; }
        public string require_category { get; set; }
        public string require_category_num { get; set; }
        public int require_probability_2 { get; set; }
        public int require_probability_3 { get; set; }
        public string name { get; set; }
        public int reward_id { get; set; }
        public int prior_category { get; set; }
        public int product_money { get; set; }
        public float product_glod { get; set; }
        public float product_gongfapoint { get; set; }
        public float product_card { get; set; }

        public List<int> Categories;
        public Dictionary<int, float> ProductDic = new Dictionary<int, float>();

        /// <summary>
        /// Non-positive product columns add no key; repeated calls overwrite the same keys, and the
        /// method always returns true.
        /// </summary>
        public bool Init()
        {
            Categories = ConfigHelper.SplitToIntList(require_category, '#');
            if (product_money > 0)
                ProductDic[BonusType.Money] = product_money;
            if (product_glod > 0)
                ProductDic[BonusType.Gem] = product_glod;
            if (product_gongfapoint > 0)
                ProductDic[BonusType.GongfaPoint] = product_gongfapoint;
            if (product_card > 0)
                ProductDic[BonusType.DisbandCoin] = product_card;
            return true;
        }
    }
}
