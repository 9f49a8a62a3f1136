namespace PelreBex.Data.Transfer
{
    /// <summary>
    /// 消息编码
    /// </summary>
    [ProtoBuf.ProtoContract()]
    public enum EnumMessageCode
    {
        #region Client
        /// <summary>
        /// 客户端网络已关闭
        /// </summary>
        [EnumText("网络未连接,请检查网络设置")]
        NetWorkClose = -100,

        /// <summary>
        /// 客户端数据格式错误
        /// </summary>
        [EnumText("数据格式错误")]
        DataFormartError = -101,
        #endregion

        #region Base
        /// <summary>
        /// 系统异常
        /// </summary>
        [EnumText("系统繁忙")]
        BaseException = -1,

        /// <summary>
        /// 成功
        /// </summary>
        [EnumText("Success")]
        Success = 0,

        /// <summary>
        /// 无效数据
        /// </summary>
        [EnumText("无效数据,请检查网络连接")]
        BaseInvalidDto = 1,

        /// <summary>
        /// 无效参数
        /// </summary>
        [EnumText("无效参数")]
        BaseInvalidArgs = 2,

        /// <summary>
        /// 未能写入数据库
        /// </summary>
        [EnumText("数据更新失败")]
        BaseFailUpdate = 3,

        /// <summary>
        /// 未找到玩家
        /// </summary>
        [EnumText("未找到用户，请重新登录")]
        BaseMissUser = 4,
        
        /// <summary>
        /// 未找到角色
        /// </summary>
        [EnumText("未找到角色")]
        BaseMissRole = 5,


        /// <summary>
        /// 金额不足
        /// </summary>
        [EnumText("金额不足，无法完成")]
        BaseLackofFund = 6,

        /// <summary>
        /// 钻石不足
        /// </summary>
        [EnumText("钻石不足，无法完成")]
        BaseLackofDiamond = 7,

        /// <summary>
        /// 金币不足
        /// </summary>
        [EnumText("金币不足，无法完成")]
        BaseLackofCoin = 8,

        /// <summary>
        /// 未找到人物
        /// </summary>
        [EnumText("未找到人物")]
        BaseMissHero = 9,

        /// <summary>
        /// 未找到赛车
        /// </summary>
        [EnumText("未找到赛车")]
        BaseMissCar = 10,

        /// <summary>
        /// 数据异常
        /// </summary>
        [EnumText("数据异常")]
        BaseDataException = 11,

        /// <summary>
        /// token无效
        /// </summary>
        [EnumText("您的帐号已在别处登录")]
        BaseInvalidToken = 12,

        /// <summary>
        /// Http,Https请求失败
        /// </summary>
        [EnumText("数据通信失败，请检查网络连接")]
        BaseFailTransfer = 13,

        /// <summary>
        /// 未找到比赛
        /// </summary>
        [EnumText("未找到比赛")]
        BaseMissRace = 14,

        /// <summary>
        /// 客户端网络错误
        /// </summary>
        [EnumText("网络繁忙")]
        BaseClientFail = 15,
       

        /// <summary>
        /// version为过期版本
        /// </summary>
        [EnumText("已有新版本了哦，快来升级体验吧~")]
        BaseOldVersion = 90,
        #endregion

        #region Login
        /// <summary>
        /// 未找到玩家
        /// </summary>
        [EnumText("未找到用户，请重新登录")]
        LoginMissUser = 100,

        /// <summary>
        /// 未找到角色
        /// </summary>
        [EnumText("您还未登录")]
        LoginMissRole = 101,

        /// <summary>
        /// 未找到角色通道，不可通讯
        /// </summary>
        [EnumText("您还未登录")]
        LoginMissLine = 102,

        /// <summary>
        /// 顶号
        /// </summary>
        [EnumText("您的帐号已在别处登录")]
        LoginBumpLine = 103,

        /// <summary>
        /// 角色被顶
        /// </summary>
        [EnumText("您的帐号已在别处登录")]
        LoginCrackLine = 104,

        /// <summary>
        /// 踢线
        /// </summary>
        [EnumText("您已被系统踢线")]
        LoginKickLine = 105,


        /// <summary>
        /// 账号封停
        /// </summary>
        [EnumText("您的账号已被封停")]
        LoginLockRole = 106,

        #endregion

        #region Register
        /// <summary>
        /// 角色名称不合法：【中文】
        /// </summary>
        [EnumText("角色名称只能由汉字(至少1个)/字母/数字组成,长度不能超过：20个字母/10个汉字")]
        RegisterInvalidName = 1000,

        /// <summary>
        /// 过滤名字
        /// </summary>
        [EnumText("角色名称包含屏蔽字,请修改")]
        RegisterFilterName = 1001,

        /// <summary>
        /// 已创建过角色
        /// </summary>
        [EnumText("您已创建了角色")]
        RegisterExistsRole = 1002,
        

        /// <summary>
        /// 角色名称不合法：【重名】
        /// </summary>
        [EnumText("该角色名称已存在")]
        RegisterExistsName = 1003,

        #endregion

        #region Charge
        /// <summary>
        /// 订单已存在
        /// </summary>
        [EnumText("订单已存在")]
        ChargeExistsBill = 1100,
        #endregion


        #region Hero
        /// <summary>
        /// 未找到人物配置
        /// </summary>
        [EnumText("未找到人物配置")]
        HeroMissConfig = 2000,

        /// <summary>
        /// 人物已经存在角色中
        /// </summary>
        [EnumText("您已拥有该人物了")]
        HeroExists = 2001,

        /// <summary>
        /// 未找到人物升级配置
        /// </summary>
        [EnumText("未找到人物升级配置")]
        HeroGrowMissConfig = 2002,

        /// <summary>
        /// 人物等级已达上限
        /// </summary>
        [EnumText("该人物等级已达上限")]
        HeroGrowOverLevel = 2003,
        #endregion

        #region Car
        /// <summary>
        /// 未找到赛车配置
        /// </summary>
        [EnumText("未找到赛车配置")]
        CarMissConfig = 2100,

        /// <summary>
        /// 赛车已经存在角色中
        /// </summary>
        [EnumText("您已拥有该赛车了")]
        CarExists = 2101,

        /// <summary>
        /// 未找到赛车升级配置
        /// </summary>
        [EnumText("未找到赛车升级配置")]
        CarGrowMissConfig = 2102,

        /// <summary>
        /// 赛车属性等级已达上限
        /// </summary>
        [EnumText("该属性等级已达上限")]
        CarGrowOverLevel = 2103,

        /// <summary>
        /// 赛车已是满状态
        /// </summary>
        [EnumText("赛车当前无损耗或已恢复")]
        CarFullHP = 2104,
        #endregion

        #region Shop
        /// <summary>
        /// 未找到商品配置
        /// </summary>
        [EnumText("未找到商品配置")]
        ShopMissWareConfig = 2200,

        /// <summary>
        /// 商品不可购买
        /// </summary>
        [EnumText("该商品不可购买")]
        ShopUnableBuy = 2201,
        

        /// <summary>
        /// 订单已存在
        /// </summary>
        [EnumText("该订单已存在")]
        ShopExistsBill = 2202,

        /// <summary>
        /// 未找到订单
        /// </summary>
        [EnumText("未找到订单")]
        ShopMissBill = 2203,

        /// <summary>
        /// 订单SDK交易失败
        /// </summary>
        [EnumText("订单支付失败")]
        ShopSDKPayFail = 2204,

        /// <summary>
        /// 订单验证失败
        /// </summary>
        [EnumText("订单验证失败")]
        ShopInvalidBill = 2205,
        #endregion

        #region Score_race
        /// <summary>
        /// 比赛已过期
        /// </summary>
        [EnumText("该比赛已过期")]
        ScoreRaceDealExpire = 2300,


        /// <summary>
        /// 该比赛已结算
        /// </summary>
        [EnumText("该比赛已结算")]
        ScoreRaceDealExists = 2301,

        /// <summary>
        /// 未找到排行榜数据
        /// </summary>
        [EnumText("未找到排行榜数据")]
        ScoreRaceMissRankCache = 2311,

        /// <summary>
        /// 已领取排行榜奖励
        /// </summary>
        [EnumText("奖励已发送")]
        ScoreRaceExistsRankPrize = 2312,
        #endregion

        #region Mission_race
        /// <summary>
        /// 未找到任务配置
        /// </summary>
        [EnumText("未找到任务配置")]
        MissionRaceMissConfig = 2400,

        /// <summary>
        /// 关卡不存在或还未解锁
        /// </summary>
        [EnumText("关卡不存在或还未解锁")]
        MissionRaceMissStage = 2401,

        /// <summary>
        /// 关卡已解锁
        /// </summary>
        [EnumText("关卡已解锁")]
        MissionRaceExistsStage = 2402,

        /// <summary>
        /// 未找到任务信息
        /// </summary>
        [EnumText("未找到任务信息")]
        MissionRaceMissRole = 2403,
        #endregion
    }
}
