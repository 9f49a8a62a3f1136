/*
 * Loads static game data and the role-name library from JSON, and builds the message-code text
 * table by reflection over EnumMessageCode. It fills the max buff values of each hero, then
 * indexes heroes, buffs, levels, cars, shop wares, mission stages and evaluation types by number
 * for lookup. The dictionaries are static, but they are filled by the private constructor, which
 * is reached through the Instance property. Lookups return null, or an empty string for messages,
 * when a key is absent or the data failed to load.
 */
using System.Collections.Generic;
using PelreBex.Data;
using PelreBex.Data.Transfer;
using System.Reflection;
using UnityFrame.Utils;

namespace UnityFrame.Cache
{
    public class StaticCache
    {
        /// <summary>
        /// Keyed by HeroNo; the constructor writes entries with the indexer, so a duplicate number
        /// in the JSON keeps the last entry instead of throwing.
        /// </summary>
        private static readonly Dictionary<int, StaticHeroItem> s_dicHeros = new Dictionary<int, StaticHeroItem>();
        private static readonly Dictionary<int, StaticHeroBuff> s_dicHeroBuffs = new Dictionary<int, StaticHeroBuff>();
        private static readonly Dictionary<int, StaticHeroLevel> s_dicHeroLevels = new Dictionary<int, StaticHeroLevel>();

        private static readonly Dictionary<int, StaticCarItem> s_dicCars = new Dictionary<int, StaticCarItem>();
        private static readonly Dictionary<int, StaticCarLevel> s_dicCarLevels = new Dictionary<int, StaticCarLevel>();

        private static readonly Dictionary<int, StaticWareItem> s_dicWares = new Dictionary<int, StaticWareItem>();

        private static readonly Dictionary<int, StaticMissionItem> s_dicStages = new Dictionary<int, StaticMissionItem>();
        private static readonly Dictionary<int, StaticMissionEvalTypeItem> s_dicMissionEvals = new Dictionary<int, StaticMissionEvalTypeItem>();

        public static StaticCache Instance
        {
            // The factory lambda is the only place the private constructor is called, so the
            // static dictionaries below are filled only when an instance is built here.
            get { return SingletonXRig<StaticCache>.Instance(() => { return new StaticCache(); }); }
        }

        private readonly DTOStaticData _data;
        private readonly DTOStaticRoleName _roleNames;
        private readonly Dictionary<int, string>  _dicMsgCodes;

        private StaticCache()
        {
            _data = JsonUtil.FromJsonFile<DTOStaticData>("StaticData/RoleMisc");
            _roleNames = JsonUtil.FromJsonFile<DTOStaticRoleName>("StaticData/NameLibrary");
            // Message texts come from enum attributes, not from the JSON, so they are built even
            // when _data is null.
            _dicMsgCodes = GenMsgCodes();
            // Runs before the indexing loops, so the MaxProp values are set on the HeroList
            // entries before those entries are stored in s_dicHeros.
            SetHeroMaxProp();
            // When RoleMisc fails to load, every dictionary stays empty and every get method
            // returns null.
            if (_data != null)
            {
                foreach (var o in _data.HeroList)
                {
                    s_dicHeros[o.HeroNo] = o;
                }

                foreach (var o in _data.HeroBuffList)
                {
                    s_dicHeroBuffs[o.BuffNo] = o;
                }

                foreach (var o in _data.HeroLevelList)
                {
                    s_dicHeroLevels[o.HeroLevel] = o;
                }

                foreach (var o in _data.CarList)
                {
                    s_dicCars[o.CarNo] = o;
                }

                foreach (var o in _data.CarLevelList)
                {
                    s_dicCarLevels[o.CarLevel] = o;
                }

                foreach (var o in _data.ShopWareList)
                {
                    s_dicWares[o.WareNo] = o;
                }

                foreach (var o in _data.MissionStageList)
                {
                    s_dicStages[o.StageId] = o;
                }

                foreach (var o in _data.MissionEvalList)
                {
                    s_dicMissionEvals[o.EvalType] = o;
                }
            }
        }

        /// <summary>
        /// Maps each EnumMessageCode member's integer value to the Text of its first EnumText
        /// attribute; members without the attribute get no entry, so GetMessageText returns an
        /// empty string for them.
        /// </summary>
        private Dictionary<int, string> GenMsgCodes()
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();

            FieldInfo[] infos = typeof(EnumMessageCode).GetFields();
            foreach (FieldInfo info in infos)
            {
                var attrs = info.GetCustomAttributes(typeof(EnumText), false);
                // The skip must come before GetValue(null), which reads a static enum member; only
                // attributed fields reach that call.
                if (attrs == null || attrs.Length == 0)

                    continue;

                // Two members with the same numeric value collide here, and the later field
                // overwrites the earlier text.
                dic[(int)info.GetValue(null)] = (attrs[0] as EnumText).Text;
            }

            return dic;
        }

        /// <summary>
        /// Uses list position, not BuffNo: the first five HeroBuffList entries feed MaxProp1 to
        /// MaxProp5 of every hero, and entries after the fifth are ignored.
        /// </summary>
        private void SetHeroMaxProp()
        {
            if (_data == null)
            {
                return;
            }

            int iLCount = 0;
            int iLevelStep = 0;

            foreach (var oHero in _data.HeroList)
            {
                // Reset for each hero so every hero starts again at the first buff.
                iLCount = 0;

                //Levelの増加分は
                iLevelStep = oHero.MaxLv/5;

                //Buffの増加分は
                foreach (var item in _data.HeroBuffList)
                {
                    iLCount++;
                    switch (iLCount)
                    {
                        case 1:
                            // Worked example: MaxLv 23 gives the integer step 23/5 = 4, and a
                            // first buff with BuffPer 2 and BuffVal 3 gives MaxProp1 = 4 * (2 + 3)
                            // = 20. A MaxLv below 5 gives a step of 0 and all-zero maxima.
                            oHero.MaxProp1 = iLevelStep * (item.BuffPer + item.BuffVal);
                            break;

                        case 2:
                            oHero.MaxProp2 = iLevelStep * (item.BuffPer + item.BuffVal);
                            break;

                        case 3:
                            oHero.MaxProp3 = iLevelStep * (item.BuffPer + item.BuffVal);
                            break;

                        case 4:
                            oHero.MaxProp4 = iLevelStep * (item.BuffPer + item.BuffVal);
                            break;

                        case 5:
                            oHero.MaxProp5 = iLevelStep * (item.BuffPer + item.BuffVal);
                            break;
                    }
                }
            }
        }

        public DTOStaticData Data
        {
            get
            {
                return _data;
            }
        }

        public DTOStaticRoleName RoleNames
        {
            get
            {
                return _roleNames;
            }
        }

        public StaticHeroItem getHero(int heroNo)
        {
            StaticHeroItem item = null;
            // TryGetValue leaves item null on a miss, so unknown numbers return null rather than
            // throwing.
            s_dicHeros.TryGetValue(heroNo, out item);

            return item;
        }

        public StaticHeroLevel getHeroLevel(int heroLv)
        {
            StaticHeroLevel item = null;

            s_dicHeroLevels.TryGetValue(heroLv, out item);
            return item;
        }

        public StaticHeroBuff getHeroBuff(int buffNo)
        {
            StaticHeroBuff item = null;

            s_dicHeroBuffs.TryGetValue(buffNo, out item);
            return item;
        }

        public StaticCarItem getCar(int carNo)
        {
            StaticCarItem item = null;
            s_dicCars.TryGetValue(carNo, out item);

            return item;
        }

        public StaticCarLevel getCarLevel(int carLv)
        {
            StaticCarLevel item = null;
            s_dicCarLevels.TryGetValue(carLv, out item);

            return item;
        }

        public StaticWareItem getShopWare(int wareNo)
        {
            StaticWareItem item = null;
            s_dicWares.TryGetValue(wareNo, out item);

            return item;
        }

        public IEnumerable<StaticWareItem> getShopWareList()
        {
            // Returns the dictionary's live Values collection, not a copy; enumeration order is
            // the dictionary's and is not sorted by WareNo.
            return s_dicWares.Values;
        }

        /// <summary>
        /// Returns null for an unknown level and otherwise the level's own AssetList, so a caller
        /// must tell a missing level apart from an empty cost list.
        /// </summary>
        public List<StaticAssetItem> getHeroLevelCost(int heroLv)
        {
            var item = getHeroLevel(heroLv);
            if (item == null)
            {
                return null;
            }

            return item.AssetList;
        }

        public List<StaticAssetItem> getCarLevelCost(int carLv)
        {
            var item = getCarLevel(carLv);
            if (item == null)
            {
                return null;
            }

            return item.AssetList;
        }

        public StaticMissionItem GetMissionStage(int stageNo)
        {
            StaticMissionItem stage = null;
            s_dicStages.TryGetValue(stageNo, out stage);

            return stage;
        }

        public StaticMissionEvalTypeItem GetMissionEval(int evalType)
        {
            StaticMissionEvalTypeItem eval = null;
            s_dicMissionEvals.TryGetValue(evalType, out eval);

            return eval;
        }

        public string GetMessageText(int msgCode)
        {
            string value;
            if (_dicMsgCodes.TryGetValue(msgCode, out value))
            {
                return value;
            }

            // Unknown codes give an empty string, never null.
            return string.Empty;
        }

        /// <summary>
        /// Combines the code text with the DTO's LocalState on a second line. For example, text
        /// "Error" and LocalState "timeout" give "Error\ntimeout"; an unknown code with LocalState
        /// "x" gives "\nx".
        /// </summary>
        public string GetMessageText(DTORig dto)
        {
            if (dto == null) return string.Empty;

            string value;
            if (!_dicMsgCodes.TryGetValue(dto.MsgCode, out value))
            {
                value = string.Empty;
            }

            if (string.IsNullOrEmpty(dto.LocalState))
            {
                return value;
            }

            return value + "\n" + dto.LocalState;
        }
    }
}
