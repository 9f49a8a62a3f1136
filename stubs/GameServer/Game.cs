// The game server stand-in's state and actions: accounts, roles, races and scores in memory,
// every answer computed from the request, the role and RoleMisc.
using System;
using System.Collections.Generic;
using System.Linq;
using PelreBex.Data;
using PelreBex.Data.Transfer;

namespace GameServer
{
    internal class Account
    {
        public string Auth, Token, Sid;
        public Role Role;
    }

    internal class Role
    {
        public Guid Rid = Guid.NewGuid();
        public string Name;
        public int OnHeroNo = 1, OnCarNo = 1;
        public readonly Dictionary<int, int> Assets = new Dictionary<int, int>();
        public readonly List<DTOHeroItem> Heros = new List<DTOHeroItem>();
        public readonly List<DTOCarItem> Cars = new List<DTOCarItem>();
        public readonly SortedSet<int> OpenStages = new SortedSet<int>();
        public int DoingStageId;
        public readonly Dictionary<Guid, int> Races = new Dictionary<Guid, int>(); // open race -> stage id, 0 for a score race
    }

    internal class Game
    {
        // a new role's purse: enough for car 2 (20000 coins), not for car 3
        private const int StartCoin = 30000, StartDiamond = 100;
        // diamond prices the race screen states (PlayerConfig: oilCostDiamond, gasCostDiamond, missionTimeCostDiamond)
        private const int RefuelDiamond = 50, AddGasDiamond = 50, DeferDiamond = 20;
        // HP a race takes from the car; one diamond mends up to this many missing HP
        private const int RaceWear = 20, HPPerDiamond = 5;
        // coins to open map N: (N - 1) times this
        private const int OpenMapCoin = 15000;
        private const int PageSize = 10;

        private readonly DTOStaticData _misc;
        private readonly Dictionary<string, Account> _byUid = new Dictionary<string, Account>();
        private readonly Dictionary<string, Account> _byAuth = new Dictionary<string, Account>();
        private readonly List<Tuple<Role, int, DateTime>> _scores = new List<Tuple<Role, int, DateTime>>();
        private int _billSeq;

        public Game(DTOStaticData misc)
        {
            _misc = misc;
        }

        public byte[] Handle(Dictionary<string, string> form, string auth)
        {
            Account acc;
            _byAuth.TryGetValue(auth, out acc);
            switch (Arg(form, "action"))
            {
                case "plat.login": return DTOUtil.ToBytes(Login(form));
                case "game.roleinit2": return DTOUtil.ToBytes(acc == null ? Fail<Z01_DTOLogin>(EnumMessageCode.BaseMissUser) : RoleInit(acc, form));
                case "role.info": return Reply<DTORoleInfo>(acc, RoleInfo);
                case "role.detail": return Reply<DTORoleDetail>(acc, r => Ok(Detail(r, r.Heros, r.Cars)));
                case "role.hire": return Reply<DTORoleDetail>(acc, r => Hire(r, form));
                case "role.grow": return Reply<DTORoleDetail>(acc, r => Grow(r, form));
                case "role.seton": return Reply<DTORoleDetail>(acc, r => SetOn(r, form));
                case "car.hpprice": return Reply<DTOAssetList>(acc, r => HPPrice(r, form));
                case "car.hpfix": return Reply<DTORoleDetail>(acc, r => HPFix(r, form));
                case "shop.newbill": return Reply<DTOPayStart>(acc, r => NewBill(form));
                case "race.ranklist": return Reply<DTORankList>(acc, r => RankList(r, form));
                case "race.start": return Reply<DTOScoreRaceStart>(acc, r => Ok(new DTOScoreRaceStart { RaceId = NewRace(r, 0) }));
                case "race.end": return Reply<DTOScoreRaceEnd>(acc, r => RaceEnd(r, form));
                case "race.refuel": return Reply<DTOAssetList>(acc, r => RacePay(r, form, RefuelDiamond));
                case "race.addgas": return Reply<DTOAssetList>(acc, r => RacePay(r, form, AddGasDiamond));
                case "mission.role": return Reply<DTOMissionRole>(acc, r => Ok(MissionRole(r)));
                case "mission.open": return Reply<DTOMissionRole>(acc, r => MissionOpen(r, form));
                case "mission.start": return Reply<DTOMissionRaceStart>(acc, r => MissionStart(r, form));
                case "mission.end": return Reply<DTOMissionRaceEnd>(acc, r => MissionEnd(r, form));
                case "mission.defer": return Reply<DTOAssetList>(acc, r => RacePay(r, form, DeferDiamond));
                default: return DTOUtil.ToBytes(DTOUtil.CreateCode(EnumMessageCode.BaseInvalidArgs));
            }
        }

        #region login
        private DTORig<DTOLogin> Login(Dictionary<string, string> form)
        {
            string uid = Arg(form, "uid");
            if (uid.Length == 0)
            {
                return Fail<DTOLogin>(EnumMessageCode.BaseInvalidArgs);
            }
            Account acc;
            if (!_byUid.TryGetValue(uid, out acc))
            {
                acc = _byUid[uid] = new Account();
            }
            if (acc.Auth != null)
            {
                _byAuth.Remove(acc.Auth);
            }
            acc.Auth = Guid.NewGuid().ToString("N");
            acc.Token = Guid.NewGuid().ToString("N");
            acc.Sid = Guid.NewGuid().ToString("N");
            _byAuth[acc.Auth] = acc;
            return Ok(new DTOLogin { User = User(acc), RoleList = RoleList(acc) });
        }

        private DTORig<Z01_DTOLogin> RoleInit(Account acc, Dictionary<string, string> form)
        {
            if (acc.Role != null)
            {
                return Fail<Z01_DTOLogin>(EnumMessageCode.RegisterExistsRole);
            }
            string name = Arg(form, "rname").Trim();
            if (name.Length == 0 || NameTaken(name))
            {
                var code = name.Length == 0 ? EnumMessageCode.RegisterInvalidName : EnumMessageCode.RegisterExistsName;
                return DTOUtil.CreateDTO(code, new Z01_DTOLogin { HintName = FreeName(name.Length == 0 ? "车手" : name) });
            }

            var role = acc.Role = new Role { Name = name, DoingStageId = 101 };
            role.Assets[(int)EnumAssetType.Coin] = StartCoin;
            role.Assets[(int)EnumAssetType.Diamond] = StartDiamond;
            role.Heros.Add(NewHero(1));
            role.Cars.Add(NewCar(1));
            role.OpenStages.Add(101);
            return Ok(new Z01_DTOLogin { User = User(acc), RoleList = RoleList(acc) });
        }

        private bool NameTaken(string name)
        {
            return _byUid.Values.Any(a => a.Role != null && a.Role.Name == name);
        }

        private string FreeName(string name)
        {
            for (int i = 1; ; i++)
            {
                if (!NameTaken(name + i))
                {
                    return name + i;
                }
            }
        }

        private static DTOUserItem User(Account acc)
        {
            return new DTOUserItem { token = acc.Token, sid = acc.Sid, auth = acc.Auth };
        }

        private static List<DTORoleItem> RoleList(Account acc)
        {
            var list = new List<DTORoleItem>();
            if (acc.Role != null)
            {
                list.Add(RoleItem(acc.Role));
            }
            return list;
        }

        private static DTORoleItem RoleItem(Role r)
        {
            return new DTORoleItem { rid = r.Rid, rname = r.Name, OnHeroNo = r.OnHeroNo, OnCarNo = r.OnCarNo };
        }
        #endregion

        #region role
        private DTORig<DTORoleInfo> RoleInfo(Role r)
        {
            return Ok(new DTORoleInfo
            {
                RoleInfo = RoleItem(r),
                HeroInfo = r.Heros.Find(h => h.HeroNo == r.OnHeroNo),
                CarInfo = OnCar(r),
                AssetList = AssetList(r),
            });
        }

        private DTORig<DTORoleDetail> Hire(Role r, Dictionary<string, string> form)
        {
            int tgtNo = IntArg(form, "tgtNo");
            switch (IntArg(form, "option"))
            {
                case 1:
                    var hero = _misc.HeroList.Find(h => h.HeroNo == tgtNo);
                    if (hero == null || r.Heros.Exists(h => h.HeroNo == tgtNo))
                    {
                        return Fail<DTORoleDetail>(hero == null ? EnumMessageCode.HeroMissConfig : EnumMessageCode.HeroExists);
                    }
                    return Buy(r, hero.AssetList, () => Detail(r, Added(r.Heros, NewHero(tgtNo)), null));
                case 2:
                    var car = _misc.CarList.Find(c => c.CarNo == tgtNo);
                    if (car == null || r.Cars.Exists(c => c.CarNo == tgtNo))
                    {
                        return Fail<DTORoleDetail>(car == null ? EnumMessageCode.CarMissConfig : EnumMessageCode.CarExists);
                    }
                    return Buy(r, car.AssetList, () => Detail(r, null, Added(r.Cars, NewCar(tgtNo))));
                default:
                    return Fail<DTORoleDetail>(EnumMessageCode.BaseInvalidArgs);
            }
        }

        private DTORig<DTORoleDetail> Grow(Role r, Dictionary<string, string> form)
        {
            int propNo = IntArg(form, "propNo");
            Guid tgtId = GuidArg(form, "tgtId");
            switch (IntArg(form, "option"))
            {
                case 1:
                    return WithHero(r, tgtId, hero =>
                    {
                        bool full = hero.HeroLv >= _misc.HeroList.Find(h => h.HeroNo == hero.HeroNo).MaxLv;
                        var level = _misc.HeroLevelList.Find(l => l.HeroLevel == hero.HeroLv + 1);
                        if (full || level == null)
                        {
                            return Fail<DTORoleDetail>(full ? EnumMessageCode.HeroGrowOverLevel : EnumMessageCode.HeroGrowMissConfig);
                        }
                        return Buy(r, level.AssetList, () => { hero.HeroLv++; return Detail(r, One(hero), null); });
                    });
                case 2:
                    return WithCar(r, tgtId, car =>
                    {
                        // 1 acceleration, 2 top speed, 3 distance per tank: full when raw + lv * plus reaches max (CreateCarUI's bars)
                        var conf = _misc.CarList.Find(c => c.CarNo == car.CarNo);
                        int lv = propNo == 1 ? car.AccSpeedLv : propNo == 2 ? car.MaxSpeedLv : car.MaxDistanceLv;
                        bool full = propNo == 1 ? conf.AccSpeedRaw + lv * conf.AccSpeedPlus >= conf.AccSpeddMax
                            : propNo == 2 ? conf.MaxSpeedRaw + lv * conf.MaxSpeedPlus >= conf.MaxSpeedMax
                            : conf.MaxDistanceRaw + lv * conf.MaxDistancePlus >= conf.MaxDistanceMax;
                        var level = _misc.CarLevelList.Find(l => l.CarLevel == lv + 1);
                        if (full || level == null)
                        {
                            return Fail<DTORoleDetail>(full ? EnumMessageCode.CarGrowOverLevel : EnumMessageCode.CarGrowMissConfig);
                        }
                        return Buy(r, level.AssetList, () =>
                        {
                            if (propNo == 1) car.AccSpeedLv++;
                            else if (propNo == 2) car.MaxSpeedLv++;
                            else car.MaxDistanceLv++;
                            return Detail(r, null, One(car));
                        });
                    });
                default:
                    return Fail<DTORoleDetail>(EnumMessageCode.BaseInvalidArgs);
            }
        }

        private static DTORig<DTORoleDetail> SetOn(Role r, Dictionary<string, string> form)
        {
            Guid tgtId = GuidArg(form, "tgtId");
            switch (IntArg(form, "option"))
            {
                case 1: return WithHero(r, tgtId, hero => { r.OnHeroNo = hero.HeroNo; return Ok(Detail(r, One(hero), null)); });
                case 2: return WithCar(r, tgtId, car => { r.OnCarNo = car.CarNo; return Ok(Detail(r, null, One(car))); });
                default: return Fail<DTORoleDetail>(EnumMessageCode.BaseInvalidArgs);
            }
        }
        #endregion

        #region car hp
        // diamonds for the HP the car misses now
        private static int FixPrice(DTOCarItem car)
        {
            int missing = 100 - car.RealHP4Unity(DateTime.Now, 1);
            return (Math.Max(missing, 0) + HPPerDiamond - 1) / HPPerDiamond;
        }

        private static DTORig<DTOAssetList> HPPrice(Role r, Dictionary<string, string> form)
        {
            return WithCar(r, GuidArg(form, "carId"), car => Ok(new DTOAssetList { AssetList = One(Asset((int)EnumAssetType.Diamond, FixPrice(car))) }));
        }

        private static DTORig<DTORoleDetail> HPFix(Role r, Dictionary<string, string> form)
        {
            return WithCar(r, GuidArg(form, "carId"), car => FixPrice(car) <= 0 ? Fail<DTORoleDetail>(EnumMessageCode.CarFullHP)
                : Buy(r, Diamonds(FixPrice(car)), () => { SetHP(car, 100); return Detail(r, null, One(car)); }));
        }

        private static void SetHP(DTOCarItem car, int hp)
        {
            car.HP = Math.Max(hp, 0);
            car.HPTime = DateTime.Now;
        }
        #endregion

        #region shop
        // the bill id ends with the ware number: Recommend reads its last digit as the kind of pack
        private DTORig<DTOPayStart> NewBill(Dictionary<string, string> form)
        {
            var ware = _misc.ShopWareList.Find(w => w.WareNo == IntArg(form, "wareNo"));
            if (ware == null)
            {
                return Fail<DTOPayStart>(EnumMessageCode.ShopMissWareConfig);
            }
            string billId = string.Format("{0:yyyyMMddHHmmss}{1:0000}{2}", DateTime.Now, ++_billSeq % 10000, ware.WareNo);
            return Ok(new DTOPayStart { BillId = billId });
        }
        #endregion

        #region race
        private Guid NewRace(Role r, int stageId)
        {
            var id = Guid.NewGuid();
            r.Races[id] = stageId;
            return id;
        }

        // the open race the request names and its stage (0 for a score race); an end closes it
        private static bool OpenRace(Role r, Dictionary<string, string> form, bool end, out int stageId)
        {
            Guid id = GuidArg(form, "raceid");
            return end ? r.Races.Remove(id, out stageId) : r.Races.TryGetValue(id, out stageId);
        }

        private DTORig<DTOScoreRaceEnd> RaceEnd(Role r, Dictionary<string, string> form)
        {
            int stageId;
            if (!OpenRace(r, form, true, out stageId))
            {
                return Fail<DTOScoreRaceEnd>(EnumMessageCode.BaseMissRace);
            }
            AddAsset(r, (int)EnumAssetType.Coin, Math.Max(IntArg(form, "coin"), 0));
            AddAsset(r, (int)EnumAssetType.Diamond, Math.Max(IntArg(form, "diamond"), 0));
            _scores.Add(Tuple.Create(r, Math.Max(IntArg(form, "score"), 0), DateTime.Now));
            var car = Wear(r);
            return Ok(new DTOScoreRaceEnd { AssetList = AssetList(r), CarInfo = car });
        }

        // refuel, add gas and defer cost diamonds during an open race
        private static DTORig<DTOAssetList> RacePay(Role r, Dictionary<string, string> form, int diamond)
        {
            int stageId;
            if (!OpenRace(r, form, false, out stageId))
            {
                return Fail<DTOAssetList>(EnumMessageCode.BaseMissRace);
            }
            return Buy(r, Diamonds(diamond), () => new DTOAssetList { AssetList = AssetList(r) });
        }

        private DTOCarItem Wear(Role r)
        {
            var car = OnCar(r);
            if (car != null)
            {
                SetHP(car, car.RealHP4Unity(DateTime.Now, 1) - RaceWear);
            }
            return car;
        }

        // option 1: today, 2: this week (from Monday); pages of ten by each role's best score
        private DTORig<DTORankList> RankList(Role r, Dictionary<string, string> form)
        {
            DateTime today = DateTime.Today;
            var day = Board(today);
            var week = Board(today.AddDays(-(((int)today.DayOfWeek + 6) % 7)));
            var board = IntArg(form, "option") == 2 ? week : day;
            int pageNo = Math.Max(IntArg(form, "pageNo"), 1);

            var data = new DTORankList
            {
                RankList = board.Skip((pageNo - 1) * PageSize).Take(PageSize).Select((e, i) => RankItem(e.Key, e.Value, (pageNo - 1) * PageSize + i + 1)).ToList(),
                MaxDayScore = day.Where(e => e.Key == r).Select(e => e.Value).FirstOrDefault(),
                MaxWeekScore = week.Where(e => e.Key == r).Select(e => e.Value).FirstOrDefault(),
                PageInfo = new DTOPageInfo { PageCount = (board.Count + PageSize - 1) / PageSize },
            };
            if (Arg(form, "myrank") == "1")
            {
                data.MyDayRank = MyRank(day, r);
                data.MyWeekRank = MyRank(week, r);
            }
            return Ok(data);
        }

        private List<KeyValuePair<Role, int>> Board(DateTime since)
        {
            return _scores.Where(s => s.Item3 >= since).GroupBy(s => s.Item1)
                .Select(g => new KeyValuePair<Role, int>(g.Key, g.Max(s => s.Item2)))
                .OrderByDescending(e => e.Value).ThenBy(e => e.Key.Name, StringComparer.Ordinal).ToList();
        }

        private static DTORankItem MyRank(List<KeyValuePair<Role, int>> board, Role r)
        {
            int idx = board.FindIndex(e => e.Key == r);
            return idx < 0 ? null : RankItem(r, board[idx].Value, idx + 1);
        }

        private static DTORankItem RankItem(Role r, int score, int rankNo)
        {
            var hero = r.Heros.Find(h => h.HeroNo == r.OnHeroNo);
            return new DTORankItem
            {
                RankNo = rankNo, Score = score, rname = r.Name,
                OnHeroNo = r.OnHeroNo, OnHeroLevel = hero == null ? 1 : hero.HeroLv, OnCarNo = r.OnCarNo,
            };
        }
        #endregion

        #region mission
        private DTOMissionRole MissionRole(Role r)
        {
            return new DTOMissionRole
            {
                RoleInfo = new DTOMissionRoleItem { OpenStageList = r.OpenStages.ToList(), DoingStageId = r.DoingStageId },
                AssetList = AssetList(r),
            };
        }

        // stageno names a map: it opens that map's first stage for the map's price
        private DTORig<DTOMissionRole> MissionOpen(Role r, Dictionary<string, string> form)
        {
            int mapNo = IntArg(form, "stageno"), stageId = mapNo * 100 + 1;
            if (!_misc.MissionStageList.Exists(s => s.StageId == stageId))
            {
                return Fail<DTOMissionRole>(EnumMessageCode.MissionRaceMissConfig);
            }
            if (r.OpenStages.Contains(stageId))
            {
                return Fail<DTOMissionRole>(EnumMessageCode.MissionRaceExistsStage);
            }
            var price = One(new StaticAssetItem { AssetType = (int)EnumAssetType.Coin, Value = (mapNo - 1) * OpenMapCoin });
            return Buy(r, price, () => { r.OpenStages.Add(stageId); return MissionRole(r); });
        }

        private DTORig<DTOMissionRaceStart> MissionStart(Role r, Dictionary<string, string> form)
        {
            int stageId = IntArg(form, "stageno");
            if (!r.OpenStages.Contains(stageId) || !_misc.MissionStageList.Exists(s => s.StageId == stageId))
            {
                return Fail<DTOMissionRaceStart>(EnumMessageCode.MissionRaceMissStage);
            }
            r.DoingStageId = stageId;
            return Ok(new DTOMissionRaceStart { RaceId = NewRace(r, stageId), StageId = stageId });
        }

        // a first success on a stage opens the next one (x09 after the eighth: the map is passed) and pays the stage's
        // prize; the coins the client sends already count that prize
        private DTORig<DTOMissionRaceEnd> MissionEnd(Role r, Dictionary<string, string> form)
        {
            int stageId;
            if (!OpenRace(r, form, true, out stageId))
            {
                return Fail<DTOMissionRaceEnd>(EnumMessageCode.BaseMissRace);
            }
            int coin = Math.Max(IntArg(form, "coin"), 0);
            if (Arg(form, "succflag") == "1" && r.OpenStages.Add(stageId + 1))
            {
                var stage = _misc.MissionStageList.Find(s => s.StageId == stageId);
                foreach (var prize in stage.PrizeList)
                {
                    if (prize.PrizeType == (int)EnumAssetType.Coin)
                    {
                        coin = Math.Max(coin - prize.PrizeValue, 0);
                    }
                    AddAsset(r, prize.PrizeType, prize.PrizeValue);
                }
            }
            AddAsset(r, (int)EnumAssetType.Coin, coin);
            var car = Wear(r);
            return Ok(new DTOMissionRaceEnd { AssetList = AssetList(r), CarInfo = car, RoleInfo = MissionRole(r).RoleInfo });
        }
        #endregion

        #region common
        private static byte[] Reply<T>(Account acc, Func<Role, DTORig<T>> handler) where T : DTOBase
        {
            DTORig<T> dto = acc == null ? Fail<T>(EnumMessageCode.BaseMissUser)
                : acc.Role == null ? Fail<T>(EnumMessageCode.BaseMissRole)
                : handler(acc.Role);
            return DTOUtil.ToBytes(dto);
        }

        private static DTORig<T> Ok<T>(T data) where T : DTOBase
        {
            return DTOUtil.CreateDTO(EnumMessageCode.Success, data);
        }

        private static DTORig<T> Fail<T>(EnumMessageCode code) where T : DTOBase
        {
            return DTOUtil.CreateDTO<T>(code, null);
        }

        // takes the cost, then answers what done makes; 7 / 8 when diamonds / coins lack, and nothing is taken then
        private static DTORig<T> Buy<T>(Role r, List<StaticAssetItem> cost, Func<T> done) where T : DTOBase
        {
            foreach (var a in cost)
            {
                int have;
                r.Assets.TryGetValue(a.AssetType, out have);
                if (have < a.Value)
                {
                    return Fail<T>(a.AssetType == (int)EnumAssetType.Diamond ? EnumMessageCode.BaseLackofDiamond : EnumMessageCode.BaseLackofCoin);
                }
            }
            foreach (var a in cost)
            {
                r.Assets[a.AssetType] -= a.Value;
            }
            return Ok(done());
        }

        private static List<StaticAssetItem> Diamonds(int value)
        {
            return One(new StaticAssetItem { AssetType = (int)EnumAssetType.Diamond, Value = value });
        }

        private static void AddAsset(Role r, int type, int value)
        {
            int have;
            r.Assets.TryGetValue(type, out have);
            r.Assets[type] = have + value;
        }

        // the role's hero / car the request names, else BaseMissHero / BaseMissCar
        private static DTORig<T> WithHero<T>(Role r, Guid heroId, Func<DTOHeroItem, DTORig<T>> then) where T : DTOBase
        {
            var hero = r.Heros.Find(h => h.HeroId == heroId);
            return hero == null ? Fail<T>(EnumMessageCode.BaseMissHero) : then(hero);
        }

        private static DTORig<T> WithCar<T>(Role r, Guid carId, Func<DTOCarItem, DTORig<T>> then) where T : DTOBase
        {
            var car = r.Cars.Find(c => c.CarId == carId);
            return car == null ? Fail<T>(EnumMessageCode.BaseMissCar) : then(car);
        }

        private static DTOAssetItem Asset(int type, int value)
        {
            return new DTOAssetItem { AssetType = type, Value = value };
        }

        private static List<DTOAssetItem> AssetList(Role r)
        {
            return r.Assets.OrderBy(a => a.Key).Select(a => Asset(a.Key, a.Value)).ToList();
        }

        private static DTORoleDetail Detail(Role r, List<DTOHeroItem> heros, List<DTOCarItem> cars)
        {
            return new DTORoleDetail { HeroList = heros, CarList = cars, AssetList = AssetList(r) };
        }

        private static DTOCarItem OnCar(Role r)
        {
            return r.Cars.Find(c => c.CarNo == r.OnCarNo);
        }

        private static DTOHeroItem NewHero(int heroNo)
        {
            return new DTOHeroItem { HeroId = Guid.NewGuid(), HeroNo = heroNo, HeroLv = 1 };
        }

        private static DTOCarItem NewCar(int carNo)
        {
            var car = new DTOCarItem { CarId = Guid.NewGuid(), CarNo = carNo, AccSpeedLv = 1, MaxSpeedLv = 1, MaxDistanceLv = 1 };
            SetHP(car, 100);
            return car;
        }

        private static List<T> One<T>(T item)
        {
            return new List<T> { item };
        }

        private static List<T> Added<T>(List<T> list, T item)
        {
            list.Add(item);
            return One(item);
        }

        private static string Arg(Dictionary<string, string> form, string key)
        {
            string val;
            return form.TryGetValue(key, out val) ? val : string.Empty;
        }

        private static int IntArg(Dictionary<string, string> form, string key)
        {
            int val;
            int.TryParse(Arg(form, key), out val);
            return val;
        }

        private static Guid GuidArg(Dictionary<string, string> form, string key)
        {
            Guid val;
            Guid.TryParse(Arg(form, key), out val);
            return val;
        }
        #endregion
    }
}
