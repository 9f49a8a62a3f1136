/*
 * Serializable tuning data for the player: names of child objects, prefab lists with local
 * placement slots, power-up durations in seconds, score and fuel amounts per event, diamond and
 * cash prices, distance and speed scale factors, and speed limits. It only stores values and
 * computes nothing itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerConfig
{
	public const string goName4Player = "Player";
	public const string goName4Magnet = "Magnet";
	public const string goName4Cheating = "Cheating";

	public List<PlaceObjectPair> carPlaces;
	public List<PlaceObjectPair> heroPlaces;
	public List<PlaceObjectPair> effectPlaces;

	public int magnetSeconds = 10;
	public int sprintSeconds = 3;
	public int furySeconds = 5;
	public int cloakingSeconds = 10;

	public int scorePerCoin = 2;
	public int scorePerCar = 2;
	public int scorePerOil = 10;
	
	public float scoreSpeedBuff = 0.0005f;	//分速度返回
	
	public int oilStationAdd = 70;
	public int oilTankerAdd = 10;
	/// <summary>
	/// Negative, so this entry lowers fuel rather than adding it.
	/// </summary>
	public int oilStrikeMiss = -10;
	public int oilDiamondAdd = 50;

	public int oilCostDiamond = 50;
	public int gasCostDiamond = 50;
	public int gasCostCash = 50;
	public int prizeCoinPerScore = 1000;		//奖一次金币需要积分数
	public float speedRemain4CarRush = 0.2f;	//狂奔每公里速度补偿
	public float speedRemain4CarRushBuff = 0.2f;// 狂奔buff总计补偿
	public float scoreBuff4HalfOil = 0.25f;		//半箱油buff
	public float costOilDistance = 10f;			//每10kmm消耗1油
	public float gasRecPerSecond = 3f;			//油气恢复每秒3%
	public float gasRecBuff = 0.2f;				//每灰烬比例

	//----新版,用于处理vehicleSpeed和逻辑speed之间的关系
	public float speedScale = 1f;
	public float speedShowScale = 3.6f;
	public float distanceScale = 1f;
	//----
	public float accSpeedDead = 40f; 			//加速度死区

	public float carClearDistance = 200f;
	
	//任务金币更新所需事件
	public float missionUpdateDueTime = 1f;
	
	//任务金币更新金额
	public int missionTimeDimandAdd = 20;
	public int missionTimeCostDiamond = 20;

	public float speedSourceMin = 62.8f; 			//固定differValue时 速度下限
	public float speedLogicMin = 70f; 				//固定differValue时 速度下限
	public float speedLogicRate = 0.55f; 			//固定differValue时 速度超过speedMin后的增长系数

}

[Serializable]
public class PlaceObjectPair
{
	public string key;
	public bool poolFlag;
	public GameObject rawPref;
	public Vector3 localPos;
	public List<PlacePair> localPosLib;
}

[Serializable]
public class PlacePair
{
	public string key;
  	public Vector3 localPos;
}
