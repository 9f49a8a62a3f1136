/*
 * Holds one run's mutable state (score, coins, distance, fuel levels, speeds and power-up flags),
 * reachable only through the static instance because the constructor is private. Speed is kept in
 * three views: the raw source speed plus buff, a logic speed scaled by logicScale, and a display
 * speed scaled by showScale. SetSpeed and SetSpeedBuff each rebuild the display value from both
 * current raw parts. Reset returns every field to its start value and, by default, leaves the game
 * paused until Resume is called.
 */
using UnityEngine;

public class PlayerCache {

	private bool     	_gamePause;
	public 	float 		coin = 0f;
	public 	int 		coinPrize = 0;
	public 	int			diamondPrize = 0;
	public 	float 		score = 0f;
	public 	int 		scorePrize = 0;
	private float 		_nowSpeed = 0f;			//源数据的当前速度
	private float 		_speedBuff = 0f;		//速度buff
	private float 		_showSpeed = 0f;		//显示用的当前速度
	private float 		_logicSpeed = 0f;		//逻辑用速度
	private float 		_logicSpeedBuff = 0f;	//逻辑用速度buff
	public 	float		nowDistance = 0f;
	public 	float 		speedRemain4CarRush = 0;//狂奔buff时间剩余多少km之前有速度buff
	public	float		scoreBuff4HalfOil = 0f; //半箱油情况下======加分比例
	public 	float 		gasRecBuff = 0f; 		//加油站加速度buff
	public 	bool     	cheatingFlag = false;		//外挂buff
	public	bool		furyFlag = false;			//狂奔buff
	public	bool		shieldFlag = false;			//保护buff
	public	bool		cloakingFlag = false;		//隐身buff
	public	bool		forceSprintFlag = false;	//磁铁buff
	public 	int 		shieldTimes = 0;		//保护还有多少次有效
	public 	bool     	gamePause {
		get {
			return _gamePause;
		}
	}

	public float showSpeed {
		get { return _showSpeed; }		//需要总是更新
	}
	public float nowSpeed {
		get { return _nowSpeed; }
	}

    //当前速度变化值
	public float speedBuff {
		get { return _speedBuff; }
	}

    //真实速度
	public float realSpeed {
		// Sum of the two scaled parts; e.g. speed 20 and buff 5 with logicScale 2 give 40 + 10 =
		// 50.
		get { return _logicSpeed + _logicSpeedBuff; }	//需要总是更新
	}

    //逻辑速度
	public float logicSpeed {
		get { return _logicSpeed; }
	}

    //积分结算
	public int showScore {
		get { return (int)(score); }
	}
	//金币结算
	public int showCoin {
		get { return (int)(coin); }
	}
	
	//油
	public int showGasRate {
		get { return (int)(gasRate); }
	}
	//补给
	public int showOilRate {
		// Any fill strictly between 0 and 1 shows as 1 instead of truncating to 0, so the readout
		// never reads empty while some oil remains.
		get { return (oilRate > 0f && oilRate < 1f) ? 1 : (int)(oilRate); }
	}

	public float gasRate = 100f;

	public float oilRate = 100f;

	public static readonly PlayerCache instance = new PlayerCache();
	private PlayerCache() {}

    //重置数据
	public void Reset(bool pauseFlag=true)
	{
		_gamePause = pauseFlag;
		coin = 0f;
		score = 0f;
		coinPrize = 0;
		diamondPrize = 0;
		scorePrize = 0;
		_nowSpeed = 0f;
		_speedBuff = 0f;
		_showSpeed = 0f;
		_logicSpeed = 0f;
		_logicSpeedBuff = 0f;
		nowDistance = 0f;
		gasRate = 100f;
		oilRate = 100f;
		speedRemain4CarRush = 0;
		scoreBuff4HalfOil = 0f;
		gasRecBuff = 0f;
		cheatingFlag = false;
		furyFlag = false;
		shieldFlag = false;
		cloakingFlag = false;
		forceSprintFlag = false;
		shieldTimes = 0;
	}

    /// <summary>
    /// 设置速度: 逻辑用的(先乘以logicScale，再乘以showScale)
    /// </summary>
    public void SetSpeed(float val, float showScale, float logicScale)
    {
        // A zero or negative scale falls back to 1, so the logic speed then equals the raw value.
        if (logicScale <= 0)
        {
            logicScale = 1f;
        }
        _nowSpeed = val;
        _logicSpeed = val * logicScale;
        // Display speed uses the raw values, not the logic ones; e.g. val 20 with a stored buff of
        // 5 and showScale 3.6 gives 90.
        _showSpeed = (_nowSpeed + _speedBuff) * showScale;
    }

    //设置速度变化值 -- 逻辑用的(先乘以logicScale，再乘以showScale)
	public void SetSpeedBuff(float val, float showScale, float logicScale)
	{
		if(logicScale <= 0){
			logicScale = 1f;
		}
		_speedBuff = val;
		
		_logicSpeedBuff = _speedBuff * logicScale;
		_showSpeed = (_nowSpeed + _speedBuff) * showScale;
	}
	
	public void Pause(){
		_gamePause = true;
	}

	public void Resume(){
		_gamePause = false;
	}
}
