/*
 * Holds the game's UI text as public static fields, many of them string.Format templates with
 * numbered slots. getCostNameByType maps an asset type code to a currency name for those
 * templates.
 */
using PelreBex.Data;

public class Strings
{
    
    public Strings()
    {
    }

    /// <summary>
    /// These are plain static fields, neither const nor readonly, so any code can assign new text
    /// to them at run time.
    /// </summary>
    public static string TXT_QUIT_TIP = "确定要退出游戏吗？";
    public static string TXT_REPAIR_TIP = "本次维修需消耗 {0} {1}";
    public static string TXT_MALLBUY_CONFIRM = "确定花费【{0}{1} 】购买 【{2}】吗？";
    public static string TXT_ACTIVE_ROLE = "是否花费【{0}{1}】激活该角色？";
    public static string TXT_DIAMOND = "钻石";
    public static string TXT_COIN = "金币";
    public static string TXT_MONEY = "人民币";
    public static string TXT_UNLOCK_CAR = "花费{0}{1}即可解锁该赛车";
        
    /// <summary>
    /// Filled by StartUI.OnCarPrice: {0} is the wear percent, {1} the performance loss, {2} the
    /// cost and {3} the currency name.
    /// </summary>
    public static string TXT_OilRate_Start = "您的赛车已损耗{0}%，性能将减弱{1}%，可消耗{2}{3}立即维修";
    public static string TXT_OilRate_Zero = "您的赛车油量告急，是否花费{0}钻石立即补充{1}%的汽油，继续行驶？";
    public static string TXT_MissionTime_Zero = "任务告急,是否花费{0}钻石立即加时{1}秒？";
    public static string TXT_NONEED_REPAIR = "赛车没有损耗，无需修理！";

    public static string TXT_CONTINUE_MATCH = "继续比赛";
    public static string TXT_REPAIR = "立即维修";
    
    public static string TXT_GasRate_Diamond = "氮气不足了，是否花费{0}钻石立即补满并使用？";
    public static string TXT_GasRate_Cash = "钻石不足，是否花费【{0}元】购买【{1}】（赠送满瓶氮气哦~）？";

    public static string TXT_Recommend_Cash = "金币不足，是否花费【{0}元】购买【{1}】？";
    public static string TXT_Recommend_Diamond = "钻石不足，是否花费【{0}元】购买【{1}】？";
    public static string TXT_PreBuy = "需要先购买赛车【{0}】，是否购买？";

    /// <summary>
    /// Any type code not listed falls back to the coin text; Coin also maps to it explicitly.
    /// </summary>
    public static string getCostNameByType(int type)
    {
        string name = TXT_COIN;
        switch (type)
        {
            case (int)EnumAssetType.Diamond:
                name = TXT_DIAMOND;
                break;
            case (int)EnumAssetType.Coin:
                name = TXT_COIN;
                break;
            case (int)EnumAssetType.Fund:
                name = TXT_MONEY;
                break;
        }

        return name;
    }
}
