using System;
using Game.Config;
using Swift.Lib;

namespace DraroTia
{
    public class HeroMgr : Container<Hero>
    {
        private readonly PlayerData player;

        public HeroMgr(PlayerData player)
        {
            this.player = player;
        }

        public override Entity NewEntity()
        {
            return new Hero() { Player = player };
        }

        /// <summary>
        /// The player's own hero.
        /// </summary>
        public string GetHeroToken()
        {
            foreach (var hero in Values)
                return hero.Token;
            return null;
        }
    }

    /// <summary>
    /// The player's hero: its table id ("id"), level ("lv") and equipment ("equip": slot number as a
    /// string -> item token). Its stats are the table's start values grown by level, the player's
    /// trained attributes (qx hp, gj attack, fy defence, bq agi, wg str, ng mag) and what the
    /// equipment adds, each equipment value raised by its enhance level.
    /// </summary>
    public class Hero : Entity
    {
        public PlayerData Player;

        public int id { get { return Data.QueryInt("id"); } }
        public int Level { get { return Math.Max(1, Data.QueryInt("lv")); } }
        public Dbase Equip { get { return Data.QueryDbase("equip") ?? new Dbase(); } }

        public bool HasEquip(int index)
        {
            return !string.IsNullOrEmpty(Equip.QueryString(index.ToString()));
        }

        public bool HasEquip(string token)
        {
            foreach (var kv in Equip)
                if (token == kv.Value as string)
                    return true;
            return false;
        }

        private HeroInfo Info { get { return ConfigMgr.Instance.GetHeroInfo(id); } }

        private int Stat(int init, float grow, int trained, Func<EquipPropInfo, int> add, Func<EquipPropInfo, int> percent)
        {
            int value = init + (int)(grow * (Level - 1)) + trained;
            int flat = 0, pct = 0;
            foreach (var kv in Equip)
            {
                var st = Player.StuffMgr.Query(kv.Value as string);
                var prop = st == null ? null : ConfigMgr.Instance.GetEquipPropInfo(st.stInfo.relation);
                if (prop == null)
                    continue;
                float ratio = ConfigHelper.GetEquipEnhanceRatio(st.id);
                flat += (int)Math.Round(add(prop) * (100 + st.Level * ratio) / 100);
                pct += percent(prop);
            }
            return (value + flat) * (100 + pct) / 100;
        }

        public int HP { get { return Stat(Info.hp_init, Info.hp_grow, Player.Profile.QiXue, p => p.add_hp, p => p.add_hp_percent); } }
        public int Attack { get { return Stat(Info.attack_init, Info.attack_grow, Player.Profile.GongJi, p => p.add_attack, p => p.add_attack_percent); } }
        public int Defend { get { return Stat(Info.defend_init, Info.defend_grow, Player.Profile.FangYu, p => p.add_defend, p => p.add_defend_percent); } }
        public int Agi { get { return Stat(Info.agi_init, Info.agi_grow, Player.Profile.BingQi, p => p.add_agi, p => p.add_agi_percent); } }
        public int Str { get { return Stat(Info.str_init, Info.str_grow, Player.Profile.WaiGong, p => p.add_str, p => p.add_str_percent); } }
        public int Mag { get { return Stat(Info.mag_init, Info.mag_grow, Player.Profile.NeiGong, p => p.add_mag, p => p.add_mag_percent); } }

        /// <summary>
        /// Speed follows agility, with a third of strength.
        /// </summary>
        public int Quick { get { return (Agi * 2 + Str) / 3; } }

        /// <summary>
        /// What the player's neili level gives.
        /// </summary>
        public int Neili
        {
            get
            {
                var nl = ConfigMgr.Instance.GetNeiliInfo(Player.Profile.NeiliID);
                return nl == null ? 0 : nl.add_prop;
            }
        }
    }
}
