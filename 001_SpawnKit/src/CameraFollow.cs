/*
 * Keeps a camera trailing a target along z. LateUpdate eases x and y toward the target plus the
 * side and height offsets, while z is locked at the target's z plus distance. SpeedUp pulls
 * distance out and back through a named coroutine. Shake takes over positioning for a short burst
 * of jitter and blocks LateUpdate through the shake flag.
 */
using System.Collections;
using UnityEngine;

public class CameraFollow : MonoBehaviour {
  const float shakeRangeLeft = -0.1f;
  const float shakeRangeRight = 0.1f;

  public Transform srcCam;

  public Transform target;
  public float distanceFixed = -5;
  public float distanceNear = -2;
  public float distanceFar = -20.0f;
  public float distanceNearDamp = 4;
  public float distanceFarDamp = 30;

  public float height = 2.5f;
  public float side = 0;

  public float sideDamp = 5;
  public float heightDamp = 5;

  public float shakeTime = 0.2f;
  public float shakeRangeDown = -0.05f;
  public float shakeRangeUp = 0.05f;

  /// <summary>
  /// Starts at the world origin, so the first frames glide in from there toward the target.
  /// </summary>
  Vector3 posCam;

  bool shake;

  float distance;

  public static CameraFollow instance;
  void Awake() {
    instance = this;
    if (!srcCam) {
      srcCam = transform;
    }
    distance = distanceFixed;
  }

  void LateUpdate() {
    if (!target) { return; }
    if (shake) { return; }
    // The Lerp factor is damp times frame time: sideDamp 5 at 0.02 s closes 10% of the gap per
    // frame.
    posCam.x = Mathf.Lerp(posCam.x, (target.position.x + side), sideDamp * Time.deltaTime);
    posCam.y = Mathf.Lerp(posCam.y, (target.position.y + height), heightDamp * Time.deltaTime);
    posCam.z = target.position.z + distance;

    srcCam.position = posCam;
  }

  public void Shake() {
    StartCoroutine(UpdateShake());
    // 停止加速拉伸，恢复固定距离
    StopCoroutine("UpdateSpeedUp");
    distance = distanceFixed;
  }

  public void SpeedUp() {
    StopCoroutine("UpdateSpeedUp");
    StopCoroutine("UpdateSpeedDown");
    // Started by name so that the string StopCoroutine calls here and in Shake can cancel it.
    StartCoroutine("UpdateSpeedUp");
  }

  IEnumerator UpdateSpeedUp() {
    // With defaults, distance runs from -5 to -20 at 45 units/s (about 0.33 s), then back to -5 at
    // 30 units/s (0.5 s).
    distance = distanceFixed;
    while (distance > distanceFar) {
      distance -= 1.5f * distanceFarDamp * Time.deltaTime;
      yield return 0;
    }
    distance = distanceFar;
    while (distance < distanceFixed) {
      distance += distanceFarDamp * Time.deltaTime;
      yield return 0;
    }
    distance = distanceFixed;
  }

  IEnumerator UpdateSpeedDown() {
    distance = distanceFixed;
    while (distance < distanceNear) {
      distance += 1.5f * distanceNearDamp * Time.deltaTime;
      yield return 0;
    }
    distance = distanceNear;
    while (distance > distanceFixed) {
      distance -= distanceNearDamp * Time.deltaTime;
      yield return 0;
    }
    distance = distanceFixed;
  }

  IEnumerator UpdateShake() {
    shake = true;

    float count = 0;
    Vector3 pos = Vector3.zero;
    while (count <= shakeTime) {
      count += 1 * Time.smoothDeltaTime;
      pos.x = target.position.x + side + UnityEngine.Random.Range(shakeRangeLeft, shakeRangeRight);
      pos.y = target.position.y + height + UnityEngine.Random.Range(shakeRangeDown, shakeRangeUp);
      pos.z = target.position.z + distance;
      srcCam.position = pos;
      yield return 0;
    }

    shake = false;
  }
}
