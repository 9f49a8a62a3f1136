/*
 * Animates a vehicle's body, driver and wheels. TurnLeft or TurnRight snap every part to its full
 * signed angle; the UpdateTurn coroutine then eases each part back to zero through DoTurn and
 * TurnCore, firing onTurnOver once all parts are straight. A separate UpdateRoll coroutine spins
 * the wheels and pauses while turningFlag is set. The four TURNType constants index the per-part
 * arrays built in Awake and the loops in TurnLeft and TurnRight, so they must stay 0 to 3 in that
 * order.
 */
using System.Collections;
using UnityEngine;

public class CarSteer : MonoBehaviour {
  // 转向类型
  const int TURNType4Car = 0;
  const int TURNType4Driver = 1;
  const int TURNType4ForeWheels = 2;
  const int TURNType4RearWheels = 3;

  public Transform carTf;
  public Transform driverTf;
  public Transform[] foreWheels;
  public Transform[] rearWheels;

  // 车身转向速度
  public float turnCarSpeed = 15;
  // 驾驶员转向速度
  public float turnDriverSpeed = 30;
  // 前轮转向速度
  public float turnForeSpeed = 30;
  // 后轮转向速度
  public float turnRearSpeed = 20;

  // 轮胎滚动速度
  public Vector3 rollSpeed = new Vector3(2160, 0, 0);
  // 车身最大转角
  public Vector3 turnCarAngle = new Vector3(0, 15, 0);
  // 驾驶员最大转角
  public Vector3 turnDriverAngle = new Vector3(0, 30, 0);
  // 前轮最大转角
  public Vector3 turnForeAngle = new Vector3(0, 30, 0);
  // 后轮最大转角
  public Vector3 turnRearAngle = new Vector3(0, 20, 0);

  static readonly Vector3 maxRollSpeed = new Vector3(300, 0, 0);

  [System.NonSerialized]
  public bool turningFlag;

  public System.Action onTurnLeft;
  public System.Action onTurnRight;
  public System.Action onTurnOver;

  bool enableTurnFlag;
  bool enableRollFlag;
  bool hasWheels;

  /// <summary>
  /// Remaining signed angle per part; TurnLeft and TurnRight set it and TurnCore shrinks it toward
  /// zero.
  /// </summary>
  float[] turnIndexes;
  float[] maxTurnAngles;
  Vector3[] unitTurnAngles;

  float turnAngle;

  void Awake() {
    if (!carTf) {
      carTf = transform;
    }

    turnIndexes = new float[4];
    maxTurnAngles = new float[4];
    unitTurnAngles = new Vector3[4];

    // Each maximum angle vector is split into a size and a direction, so a turn only scales the
    // unit axis: the default (0, 15, 0) gives 15 and (0, 1, 0).
    maxTurnAngles[TURNType4Car] = turnCarAngle.magnitude;
    maxTurnAngles[TURNType4Driver] = turnDriverAngle.magnitude;
    maxTurnAngles[TURNType4ForeWheels] = turnForeAngle.magnitude;
    maxTurnAngles[TURNType4RearWheels] = turnRearAngle.magnitude;

    unitTurnAngles[TURNType4Car] = turnCarAngle.normalized;
    unitTurnAngles[TURNType4Driver] = turnDriverAngle.normalized;
    unitTurnAngles[TURNType4ForeWheels] = turnForeAngle.normalized;
    unitTurnAngles[TURNType4RearWheels] = turnRearAngle.normalized;

    hasWheels = foreWheels.Length > 0 || rearWheels.Length > 0;
  }

  public void StartTurn() {
    // Stopping first keeps a single UpdateTurn running; it is started by name so that StopTurn can
    // stop it.
    StopTurn();
    enableTurnFlag = true;
    StartCoroutine("UpdateTurn");
  }

  public void TurnLeft(bool startFlag) {
    for (int i = TURNType4Car; i <= TURNType4RearWheels; i++) {
      turnIndexes[i] = -maxTurnAngles[i];
    }
    if (startFlag) {
      StartTurn();
    }
  }

  public void TurnRight(bool startFlag) {
    for (int i = TURNType4Car; i <= TURNType4RearWheels; i++) {
      turnIndexes[i] = maxTurnAngles[i];
    }
    if (startFlag) {
      StartTurn();
    }
  }

  public void StopTurn() {
    enableTurnFlag = false;
    // 击停转动
    StopCoroutine("UpdateTurn");
    // 转动不可以停止, 3.8 备注
  }

  public IEnumerator UpdateTurn() {
    turningFlag = true;
    // If StopTurn ends this coroutine early, onTurnOver is not raised and turningFlag keeps its
    // last value, which can leave DoRoll paused.
    while (enableTurnFlag && turningFlag) {
      turningFlag = DoTurn();
      yield return 0;
    }
    if (onTurnOver != null) {
      onTurnOver();
    }
  }

  public bool DoTurn() {
    bool turningFlag = false;

    if (carTf) {
      turningFlag |= TurnCore(TURNType4Car, turnCarSpeed, turnCarSpeed, Vector3.zero, carTf);
    }
    if (driverTf) {
      turningFlag |= TurnCore(TURNType4Driver, turnDriverSpeed, turnDriverSpeed, Vector3.zero, driverTf);
    }
    if (foreWheels.Length > 0) {
      turningFlag |= TurnCore(TURNType4ForeWheels, turnForeSpeed, turnForeSpeed, rollSpeed, foreWheels);
    }
    if (rearWheels.Length > 0) {
      turningFlag |= TurnCore(TURNType4RearWheels, turnRearSpeed, turnRearSpeed, rollSpeed, rearWheels);
    }

    return turningFlag;
  }

  #region 自旋动作
  public void StartRoll() {
    StopRoll();
    enableRollFlag = true;
    if (hasWheels) {
      StartCoroutine("UpdateRoll");
    }
  }

  public void StopRoll() {
    enableRollFlag = false;
    StopCoroutine("UpdateRoll");
  }

  public IEnumerator UpdateRoll() {
    while (hasWheels && enableRollFlag) {
      DoRoll();
      yield return 0;
    }
  }

  public void DoRoll() {
    if (!hasWheels || turningFlag || rollSpeed == Vector3.zero) { return; }

    for (int i = 0; i < foreWheels.Length; i++) {
      // Local rotation by rollSpeed per second: the default 2160 degrees/s is six turns a second
      // around x.
      foreWheels[i].Rotate(rollSpeed * Time.smoothDeltaTime);
    }
    for (int i = 0; i < rearWheels.Length; i++) {
      rearWheels[i].Rotate(rollSpeed * Time.smoothDeltaTime);
    }
  }
  #endregion

  bool TurnCore(int type, float preSpeed, float postSpeed, Vector3 rollAngle, params Transform[] tfs) {
    // 参数判断
    if (tfs == null || tfs.Length == 0) {
      return false;
    }
    turnAngle = turnIndexes[type];
    if (turnAngle == 0) {
      return false;
    }

    // 转角计算
    if (turnAngle < 0) {
      turnAngle += postSpeed * Time.deltaTime;
      if (turnAngle > 0) {
        turnAngle = 0;
      }
    }
    else {
      turnAngle -= postSpeed * Time.deltaTime;
      if (turnAngle < 0) {
        turnAngle = 0;
      }
    }

    turnIndexes[type] = turnAngle;

    // 转角设定
    for (int i = 0; i < tfs.Length; i++) {
      if (rollAngle == Vector3.zero) {
        // Sets world euler angles outright, replacing any roll the wheels had accumulated.
        tfs[i].eulerAngles = unitTurnAngles[type] * turnAngle;
      }
      else {
        tfs[i].eulerAngles = unitTurnAngles[type] * turnAngle;
      }
    }
    // Returns true even on the frame that reaches zero, so the turn loop ends one frame later,
    // when the angle is already 0.
    return true;
  }
}
