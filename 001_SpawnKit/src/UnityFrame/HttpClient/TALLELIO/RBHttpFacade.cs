/*
 * Static entry points for the game server's calls. Each method gets a new RBHttpClient from
 * GetApiClient and adds an "action" form field that names the server operation, followed by its
 * own fields. Some methods also call AddFormSign. The method then starts the client's RequestDTO
 * coroutine on the given MonoBehaviour, with the caller's typed handler. Ints and Guids are sent
 * as their ToString text, and bools as "1" or "0". The login-type calls also pass LoginHandler or
 * Login2Handler to RequestDTO; these store the reply's token, sid, auth and, when there is exactly
 * one role, rid in the shared GlobalCache session.
 */
using PelreBex.Data.Transfer;
using System;
using UnityEngine;
using UnityFrame.Cache;

namespace UnityFrame.HttpClient.TALLELIO
{
    public static class RBHttpFacade
    {
        /// <summary>
        /// Field names shared by many calls. The other field names are written inline and differ in
        /// case, for example "raceid" against "tgtId".
        /// </summary>
        private const string KEYAction = "action";
        private const string KEYOption = "option";

        #region login
        public static void Login(MonoBehaviour cs, Action<DTORig<DTOLogin>> handler, string uid)
        {
            // Login is the only call here that passes false for gameApi. Every other call uses the
            // default of true.
            using (var client = GetApiClient(false))
            {
                client.AddFormArgs(KEYAction, "plat.login");
                client.AddFormArgs("uid", uid);
                // The version number is read from the client's own session object, which
                // GetApiClient took from GlobalCache.
                client.AddFormArgs("ver", client.Session.VersionNo);
                // Login signs with the uid and false, false. The other signed calls pass true,
                // true, with either no extra argument or a ware number or race id.
                client.AddFormSign(false, false, uid);
                // Unity runs RequestDTO up to its first yield inside StartCoroutine. The using
                // block then disposes the client at once, while the rest of the coroutine runs on
                // later frames.
                cs.StartCoroutine(client.RequestDTO<DTOLogin>(LoginHandler, handler));
            }
        }

        /// <summary>
        /// RoleInit reuses LoginHandler, so a successful role creation updates the token and
        /// session in the same way as a login.
        /// </summary>
        public static void RoleInit(MonoBehaviour cs, Action<DTORig<DTOLogin>> handler, string rname, string rlogo)
        {
            using (var client = GetApiClient())
            {
                client.AddFormArgs(KEYAction, "game.roleinit");
                client.AddFormArgs("rname", rname);
                client.AddFormArgs("rlogo", rlogo);
                cs.StartCoroutine(client.RequestDTO<DTOLogin>(LoginHandler, handler));
            }
        }

        /// <summary>
        /// Same fields as RoleInit under a different action, replying with Z01_DTOLogin, which
        /// Login2Handler stores.
        /// </summary>
        public static void RoleInit2(MonoBehaviour cs, Action<DTORig<Z01_DTOLogin>> handler, string rname, string rlogo)
        {
            using (var client = GetApiClient())
            {
                client.AddFormArgs(KEYAction, "game.roleinit2");
                client.AddFormArgs("rname", rname);
                client.AddFormArgs("rlogo", rlogo);
                cs.StartCoroutine(client.RequestDTO<Z01_DTOLogin>(Login2Handler, handler));
            }
        }
        #endregion

        #region get role info
        public static void GetRoleInfo(MonoBehaviour cs, Action<DTORig<DTORoleInfo>> handler)
        {
            using (var client = GetApiClient())
            {
                client.AddFormArgs(KEYAction, "role.info");
                // The DTO type is inferred from the handler, and no extra callback is passed.
                cs.StartCoroutine(client.RequestDTO(handler));
            }
        }

        public static void GetRoleDetail(MonoBehaviour cs, Action<DTORig<DTORoleDetail>> handler, int option)
        {
            using (var client = GetApiClient())
            {
                client.AddFormArgs(KEYAction, "role.detail");
                client.AddFormArgs(KEYOption, option.ToString());
                cs.StartCoroutine(client.RequestDTO(handler));
            }
        }
        #endregion

        #region hire/grow/lvup/seton
        public static void Hire(MonoBehaviour cs, Action<DTORig<DTORoleDetail>> handler, int option, int tgtNo)
        {
            using (var client = GetApiClient())
            {
                client.AddFormArgs(KEYAction, "role.hire");
                client.AddFormArgs(KEYOption, option.ToString());
                client.AddFormArgs("tgtNo", tgtNo.ToString());
                cs.StartCoroutine(client.RequestDTO(handler));
            }
        }

        /// <summary>
        /// propNo is always sent, so leaving it out sends "0". Guid.ToString gives the hyphenated
        /// 36-character form.
        /// </summary>
        public static void Grow(MonoBehaviour cs, Action<DTORig<DTORoleDetail>> handler, int option, Guid tgtId, int propNo = 0)
        {
            using (var client = GetApiClient())
            {
                client.AddFormArgs(KEYAction, "role.grow");
                client.AddFormArgs(KEYOption, option.ToString());
                client.AddFormArgs("tgtId", tgtId.ToString());
                client.AddFormArgs("propNo", propNo.ToString());
                cs.StartCoroutine(client.RequestDTO(handler));
            }
        }

        /// <summary>
        /// SetHeroOn and SetCarOn differ only in the option they send to role.seton: 1 for a hero,
        /// 2 for a car.
        /// </summary>
        public static void SetHeroOn(MonoBehaviour cs, Action<DTORig<DTORoleDetail>> handler, Guid heroId)
        {
            SetOn(cs, handler, 1, heroId);
        }

        public static void SetCarOn(MonoBehaviour cs, Action<DTORig<DTORoleDetail>> handler, Guid carId)
        {
            SetOn(cs, handler, 2, carId);
        }

        private static void SetOn(MonoBehaviour cs, Action<DTORig<DTORoleDetail>> handler, int option, Guid tgtId)
        {
            using (var client = GetApiClient())
            {
                client.AddFormArgs(KEYAction, "role.seton");
                client.AddFormArgs(KEYOption, option.ToString());
                client.AddFormArgs("tgtId", tgtId.ToString());
                cs.StartCoroutine(client.RequestDTO(handler));
            }
        }
        #endregion

        #region car hp fix
        public static void GetCarHPPrice(MonoBehaviour cs, Action<DTORig<DTOAssetList>> handler, Guid carId)
        {
            using (var client = GetApiClient())
            {
                client.AddFormArgs(KEYAction, "car.hpprice");
                client.AddFormArgs("carId", carId.ToString());
                cs.StartCoroutine(client.RequestDTO(handler));
            }
        }

        public static void FixCarHP(MonoBehaviour cs, Action<DTORig<DTORoleDetail>> handler, Guid carId)
        {
            using (var client = GetApiClient())
            {
                client.AddFormArgs(KEYAction, "car.hpfix");
                client.AddFormArgs("carId", carId.ToString());
                cs.StartCoroutine(client.RequestDTO(handler));
            }
        }
        #endregion

        #region Shop
        public static void ShopPay(MonoBehaviour cs, Action<DTORig<DTOAssetList>> handler, int wareNo)
        {
            using (var client = GetApiClient())
            {
                client.AddFormArgs(KEYAction, "shop.buy");
                client.AddFormArgs("wareNo", wareNo.ToString());
                // Both shop calls send the same fields and the same signature arguments; only the
                // action name differs.
                client.AddFormSign(true, true, wareNo);
                cs.StartCoroutine(client.RequestDTO(handler));
            }
        }

        public static void ShopNewBill(MonoBehaviour cs, Action<DTORig<DTOPayStart>> handler, int wareNo)
        {
            using (var client = GetApiClient())
            {
                client.AddFormArgs(KEYAction, "shop.newbill");
                client.AddFormArgs("wareNo", wareNo.ToString());
                client.AddFormSign(true, true, wareNo);
                cs.StartCoroutine(client.RequestDTO(handler));
            }
        }
        #endregion

        #region Race
        public static void RankList(MonoBehaviour cs, Action<DTORig<DTORankList>> handler, int option, int pageNo, bool getMyRank)
        {
            using (var client = GetApiClient())
            {
                client.AddFormArgs(KEYAction, "race.ranklist");
                client.AddFormArgs(KEYOption, option.ToString());
                client.AddFormArgs("pageNo", pageNo.ToString());
                // For example, getMyRank true with pageNo 2 sends myrank="1" and pageNo="2".
                client.AddFormArgs("myrank", getMyRank ? "1" : "0");
                cs.StartCoroutine(client.RequestDTO(handler));
            }
        }

        public static void RaceRefuel(MonoBehaviour cs, Action<DTORig<DTOAssetList>> handler, Guid raceId)
        {
            using (var client = GetApiClient())
            {
                client.AddFormArgs(KEYAction, "race.refuel");
                client.AddFormArgs("raceid", raceId.ToString());
                // The explicit type argument matches the one the handler would infer.
                cs.StartCoroutine(client.RequestDTO<DTOAssetList>(handler));
            }
        }

        public static void RaceAddGas(MonoBehaviour cs, Action<DTORig<DTOAssetList>> handler, Guid raceId)
        {
            using (var client = GetApiClient())
            {
                client.AddFormArgs(KEYAction, "race.addgas");
                client.AddFormArgs("raceid", raceId.ToString());
                cs.StartCoroutine(client.RequestDTO<DTOAssetList>(handler));
            }
        }
        #endregion

        #region Race-Score
        public static void ScoreRaceStart(MonoBehaviour cs, Action<DTORig<DTOScoreRaceStart>> handler)
        {
            using (var client = GetApiClient())
            {
                client.AddFormArgs(KEYAction, "race.start");
                // Race start sends only the action and the signature, with no extra signed value.
                client.AddFormSign(true, true);
                cs.StartCoroutine(client.RequestDTO(handler));
            }
        }

        public static void ScoreRaceEnd(MonoBehaviour cs, Action<DTORig<DTOScoreRaceEnd>> handler, Guid raceId, int prizeScore, int prizeCoin, int prizeDiamond, string reportMap)
        {
            using (var client = GetApiClient())
            {
                client.AddFormArgs(KEYAction, "race.end");
                client.AddFormArgs("raceid", raceId.ToString());
                client.AddFormArgs("score", prizeScore.ToString());
                client.AddFormArgs("coin", prizeCoin.ToString());
                client.AddFormArgs("diamond", prizeDiamond.ToString());
                client.AddFormArgs("report", reportMap);
                // The end of the race is signed with the race id. reportMap is passed as given,
                // without encoding here.
                client.AddFormSign(true, true, raceId);
                cs.StartCoroutine(client.RequestDTO(handler));
            }
        }
        #endregion

        #region Race-Mission
        public static void MissionGetRole(MonoBehaviour cs, Action<DTORig<DTOMissionRole>> handler)
        {
            using (var client = GetApiClient())
            {
                client.AddFormArgs(KEYAction, "mission.role");
                cs.StartCoroutine(client.RequestDTO(handler));
            }
        }

        public static void MissionOpenStage(MonoBehaviour cs, Action<DTORig<DTOMissionRole>> handler, int stageNo)
        {
            using (var client = GetApiClient())
            {
                client.AddFormArgs(KEYAction, "mission.open");
                client.AddFormArgs("stageno", stageNo.ToString());
                cs.StartCoroutine(client.RequestDTO(handler));
            }
        }

        public static void MissionRaceStart(MonoBehaviour cs, Action<DTORig<DTOMissionRaceStart>> handler, int stageNo)
        {
            using (var client = GetApiClient())
            {
                client.AddFormArgs(KEYAction, "mission.start");
                client.AddFormArgs("stageno", stageNo.ToString());
                client.AddFormSign(true, true);
                cs.StartCoroutine(client.RequestDTO(handler));
            }
        }

        public static void MissionRaceEnd(MonoBehaviour cs, Action<DTORig<DTOMissionRaceEnd>> handler, Guid raceId, int stageNo, bool succFlag, string evalMap, int prizeCoin, int prizeDiamond, string reportMap)
        {
            using (var client = GetApiClient())
            {
                client.AddFormArgs(KEYAction, "mission.end");
                client.AddFormArgs("raceid", raceId.ToString());
                client.AddFormArgs("stageno", stageNo.ToString());
                // The success flag goes as "1" or "0", while evalMap and reportMap are sent as the
                // caller built them.
                client.AddFormArgs("succflag", succFlag ? "1" : "0");
                client.AddFormArgs("evalmap", evalMap);
                client.AddFormArgs("coin", prizeCoin.ToString());
                client.AddFormArgs("diamond", prizeDiamond.ToString());
                client.AddFormArgs("report", reportMap);
                client.AddFormSign(true, true, raceId);
                cs.StartCoroutine(client.RequestDTO(handler));
            }
        }

        public static void MissionDefer(MonoBehaviour cs, Action<DTORig<DTOAssetList>> handler, Guid raceId)
        {
            using (var client = GetApiClient())
            {
                client.AddFormArgs(KEYAction, "mission.defer");
                client.AddFormArgs("raceid", raceId.ToString());
                cs.StartCoroutine(client.RequestDTO(handler));
            }
        }
        #endregion

        #region common
        /// <summary>
        /// Each call builds a new client around the session object that GlobalCache holds at that
        /// moment.
        /// </summary>
        public static RBHttpClient GetApiClient(bool gameApi = true, bool postBytes = true)
        {
            var session = GlobalCache.Instance.Session;
            return new RBHttpClient(session, gameApi, postBytes);
        }

        private static void LoginHandler(DTORig<DTOLogin> dto)
        {
            // Any failure stores nothing. For example, a reply with MsgCode 3, or one with no
            // User, leaves the token and session as they were.
            if (dto == null || dto.MsgCode != 0 || dto.Data == null || dto.Data.User == null)
            {
                return;
            }
            var guser = dto.Data.User;
            // The token, sid and auth are stored before the role list is checked, so they are kept
            // even when rid is not set.
            GlobalCache.Instance.SetToken(guser.token);

            var session = GlobalCache.Instance.Session;
            session.sid = guser.sid;
            session.auth = guser.auth;

            // rid is set only when there is exactly one role. Zero roles or two roles leave any
            // earlier rid in place.
            if (dto.Data.RoleList == null || dto.Data.RoleList.Count != 1)
            {
                return;
            }
            session.rid = dto.Data.RoleList[0].rid;
        }

        /// <summary>
        /// Same steps as LoginHandler, for the Z01_DTOLogin reply of RoleInit2.
        /// </summary>
        private static void Login2Handler(DTORig<Z01_DTOLogin> dto)
        {
            if (dto == null || dto.MsgCode != 0 || dto.Data == null || dto.Data.User == null)
            {
                return;
            }
            var guser = dto.Data.User;
            GlobalCache.Instance.SetToken(guser.token);

            var session = GlobalCache.Instance.Session;
            session.sid = guser.sid;
            session.auth = guser.auth;

            if (dto.Data.RoleList == null || dto.Data.RoleList.Count != 1)
            {
                return;
            }
            session.rid = dto.Data.RoleList[0].rid;
        }
        #endregion
    }

    /// <summary>
    /// Adds nothing to CommonHttpArgs.
    /// </summary>
    public class RBWebArgs : CommonHttpArgs
    {
    }
}
