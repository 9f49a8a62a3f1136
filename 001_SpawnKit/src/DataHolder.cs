/*
 * The client's session state. It keeps what the server sent (role info and detail, assets,
 * mission progress) and answers the screens from it. Instance() holds the SDK account and the
 * mall's SDK picks; the role state is static. UpdateAsset with a null or empty list keeps the last
 * values, because the server may send an empty asset list.
 */
using System;
using System.Collections.Generic;
using PelreBex.Data;
using PelreBex.Data.Transfer;

public class DataHolder
{
	public enum GAME_MODE
	{
		MATCH,	// 挑战比赛
		PASS,	// 关卡模式
	}

	private static DataHolder _instance;

	public static DataHolder Instance()
	{
		if (_instance == null)
		{
			_instance = new DataHolder();
		}
		return _instance;
	}

	public string uid;
	public bool isCreated;
	public GAME_MODE game_mode;
	public bool gotoShop;

	public int SDKMaxPrice;
	public int SDKCoinWareNo;
	public int SDKCoinWareIdx;
	public int SDKDiamondWareNo;
	public int SDKDiamondWareIdx;

	// MallUI的商品格子: 第一行金币, 第二行钻石, 显示的列数由SDK限额决定
	private const int ROW_NUM = 4;
	private static readonly int[] shopIds = new int[]{1,2,7,3,
	                                                  4,5,8,6};

	/// <summary>
	/// Keeps the SDK price limit and picks the dearest coin and diamond pack the SDK may sell: the
	/// last column MallUI.Init shows for this limit. The index is the grid index DorviNixApi.Pay takes.
	/// </summary>
	public void LoadMaxPrice(int max)
	{
		SDKMaxPrice = max;
		int col = 4;
		if (max >= 100){
			col = 4;
		}else if (max >= 50){
			col = 3;
		}else if (max >= 30){
			col = 2;
		}else if (max >= 10){
			col = 1;
		}
		SDKCoinWareIdx = col - 1;
		SDKCoinWareNo = shopIds[SDKCoinWareIdx];
		SDKDiamondWareIdx = ROW_NUM + col - 1;
		SDKDiamondWareNo = shopIds[SDKDiamondWareIdx];
	}

	public static bool mMuteBGM;
	public static bool mMuteSND;

	#region 角色
	private static DTORoleInfo userBasicInfo;
	private static DTORoleDetail userDetailInfo;
	private static DTOHeroItem tempHero;
	private static int coin;
	private static int diamond;

	public static void SetUserBasicInfo(DTORoleInfo info)
	{
		userBasicInfo = info;
		if (info != null)
		{
			UpdateAsset(info.AssetList);
		}
	}

	public static DTORoleInfo GetUserBasicInfo()
	{
		return userBasicInfo;
	}

	public static void SetUserDetailInfo(DTORoleDetail detail)
	{
		userDetailInfo = detail;
		if (detail != null)
		{
			UpdateAsset(detail.AssetList);
		}
	}

	public static DTORoleDetail GetUserDetailInfo()
	{
		return userDetailInfo;
	}

	/// <summary>
	/// The car the role drives: its entry in the detail list, else the car of the basic info.
	/// </summary>
	public static DTOCarItem GetUserCurrentCar()
	{
		if (userBasicInfo == null)
		{
			return null;
		}
		DTOCarItem car = getCarByNo(userBasicInfo.RoleInfo.OnCarNo);
		return car ?? userBasicInfo.CarInfo;
	}

	public static DTOCarItem getCarByNo(int carNo)
	{
		if (userDetailInfo == null)
		{
			return null;
		}
		return userDetailInfo.CarList.Find(c => c.CarNo == carNo);
	}

	public static DTOHeroItem getRoleByNo(int heroNo)
	{
		if (userDetailInfo == null)
		{
			return null;
		}
		return userDetailInfo.HeroList.Find(h => h.HeroNo == heroNo);
	}

	/// <summary>
	/// 资产列表为空时保留上次的值
	/// </summary>
	public static void UpdateAsset(List<DTOAssetItem> assetList)
	{
		if (assetList == null || assetList.Count == 0)
		{
			return;
		}
		foreach (DTOAssetItem asset in assetList)
		{
			if (asset.AssetType == (int)EnumAssetType.Diamond)
			{
				diamond = asset.Value;
			}
			else if (asset.AssetType == (int)EnumAssetType.Coin)
			{
				coin = asset.Value;
			}
		}
	}

	public static int GetCoin()
	{
		return coin;
	}

	public static int GetDiamond()
	{
		return diamond;
	}

	/// <summary>
	/// Puts a car the server sent in place of the role's copy of it (or adds it); the car the role
	/// drives also becomes the basic info's car.
	/// </summary>
	public static void UpdateCarItem(DTOCarItem car)
	{
		if (userDetailInfo != null)
		{
			Put(userDetailInfo.CarList, car, c => c.CarNo == car.CarNo);
		}
		if (userBasicInfo != null && userBasicInfo.RoleInfo.OnCarNo == car.CarNo)
		{
			userBasicInfo.CarInfo = car;
		}
	}

	public static void UpdateHeroItem(DTOHeroItem hero)
	{
		if (userDetailInfo != null)
		{
			Put(userDetailInfo.HeroList, hero, h => h.HeroNo == hero.HeroNo);
		}
		if (userBasicInfo != null && userBasicInfo.RoleInfo.OnHeroNo == hero.HeroNo)
		{
			userBasicInfo.HeroInfo = hero;
		}
	}

	// 替换列表中的同一项, 没有则添加
	private static void Put<T>(List<T> list, T item, Predicate<T> same)
	{
		int idx = list.FindIndex(same);
		if (idx >= 0)
		{
			list[idx] = item;
		}
		else
		{
			list.Add(item);
		}
	}

	// 选中要升级的英雄
	public static void SetTempHero(DTOHeroItem hero)
	{
		tempHero = hero;
	}

	public static DTOHeroItem GetTempHero()
	{
		return tempHero;
	}
	#endregion

	/// <summary>
	/// 服务器时间: no reply carries the server clock, so the local clock stands for it.
	/// </summary>
	public static DateTime GetServerTime()
	{
		return DateTime.Now;
	}

	#region 排行
	private static int todayMaxScore;
	private static int weekMaxScore;

	public static void SetTodayMaxScore(int score)
	{
		todayMaxScore = score;
	}

	public static void SetWeekMaxScore(int score)
	{
		weekMaxScore = score;
	}
	#endregion

	#region 关卡
	private static DTOMissionRoleItem missionInfo;
	private static int missionMapId;
	private static int currentMissionId;

	public static void SetMissionInfo(DTOMissionRoleItem info)
	{
		missionInfo = info;
	}

	public static DTOMissionRoleItem GetMissionInfo()
	{
		return missionInfo;
	}

	public static void SetMissionMapId(int mapId)
	{
		missionMapId = mapId;
	}

	public static int getMissionMapId()
	{
		return missionMapId;
	}

	/// <summary>
	/// The furthest open stage of the map (stage ids are mapId*100+stage), or -1 when none is open.
	/// </summary>
	public static int GetMissionIndex(int mapId)
	{
		int index = -1;
		if (missionInfo == null || missionInfo.OpenStageList == null)
		{
			return index;
		}
		foreach (int stageId in missionInfo.OpenStageList)
		{
			if (stageId / 100 == mapId)
			{
				index = Math.Max(index, stageId % 100);
			}
		}
		return index;
	}

	public static void SetCurrentMissionId(int stageId)
	{
		currentMissionId = stageId;
	}

	public static int getCurrentMissionId()
	{
		return currentMissionId;
	}
	#endregion
}
