/*
 * Drives the player car every frame from keyboard or gamepad input. DoUpdate runs either from the
 * UpdateInput coroutine or by direct call: it checks the cancel key, stops while PlayerCache
 * reports a pause, and asks PlayerController for the roll motion. It then reads lane keys only
 * while PlayerCache.oilRate is positive and the car is near the ground. A lane change moves
 * nowLaneIdx within laneX and calls PlayerController.TurnLeft or TurnRight, and the sideways step
 * toward that lane's x is eased into moveDir. MoveForward completes moveDir with forward speed and
 * accumulated gravity and hands it to the CharacterController, undoing the lane change if the move
 * hits something sideways. Ramps reach Jump through the static instace field, and OK and cancel
 * presses are raised as CommandOkEvent and CommandCancelEvent.
 */
using UnityEngine;

/// <summary>
/// 角色输入管理
/// </summary>
public class PlayerInput : MonoBehaviour
{
    /// <summary>
    /// 角色输入指令
    /// </summary>
    public enum DirectionInput
    {
        Null,  // 无点击
        Left,  // 向左
        Right, // 向右
        Up,    // 向上
        Down
    }

#region External Parameters
    /// <summary>
    /// 键盘控制
    /// </summary>
    public bool keyInput = true;

    /// <summary>
    /// 是否使用手机触屏操控
    /// </summary>
    public bool touchInput = false;

    /// <summary>
    /// 重力大小
    /// </summary>
    public float gravity = 0.33f;

    /// <summary>
    /// 跳跃高度
    /// </summary>
    public float jumpValue = 5.0f;

    /// <summary>
    /// 左右移动速度
    /// </summary>
    public float changeLaneSpeed = 0.8f;

    /// <summary>
    /// 车头转向速度
    /// </summary>
    public float turnForeSpeed = 30f;

    /// <summary>
    /// 车尾转向速度
    /// </summary>
    public float turnRearSpeed = 20.0f;

    /// <summary>
    /// 车头最大偏向角
    /// </summary>
    public int maxTurnAngle = 10;

    /// <summary>
    /// 各车道的水平坐标位置
    /// </summary>
    public float[] laneX = new float[] { -5f, -2.5f, 0f, 2.5f, 5f };

    /// <summary>
    /// 连续按键的分段时间（单位：秒）
    /// </summary>
    public float[] keyHoldTime = new float[] { 0.4f, 0.4f, 0.3f };    
#endregion

#region Delegate Parameters
    /// <summary>
    /// 确认事件
    /// </summary>
    public event System.EventHandler CommandOkEvent;
    /// <summary>
    /// 撤消事件
    /// </summary>
    public event System.EventHandler CommandCancelEvent;
#endregion

#region Internal Parameters
    /// <summary>
    /// 记录鼠标是否按下
    /// </summary>
    private bool activeInput;
    private Vector2 nowMousePos;                // 记录鼠标当前点位置
    private DirectionInput cmdDirection;        // 无点击、向左、向右、向上、向下

    // 扩展输入指令属性
    private bool cmdOk;
    private bool cmdCancel;

    // 一个完整的按键过程，按下-按住-单击-长按-结束
    private float keyLeftTime;                  // 向左长按
    private float keyRightTime;                 // 向右长按
    private int keyHoldStep = -1;               // 当前第几段

    /// <summary>
    /// 记录角色跑位方向
    /// </summary>
    private int preLaneIdx = 2;
    /// <summary>
    /// Index into laneX of the lane the car is heading for. It starts and resets at 2, the middle
    /// of the five default lanes at x = 0, and OnKeyLeft and OnKeyRight always clamp it to
    /// 0..laneX.Length-1. preLaneIdx above holds its value from the start of the current frame.
    /// </summary>
    private int nowLaneIdx = 2;

    /// <summary>
    /// 记录角色实时移动坐标
    /// </summary>
    private Vector3 moveDir;

    // 角色控制器
    private CharacterController goCc;
    /// <summary>
    /// Transform of the CharacterController, cached in Awake. Its y position decides whether lane
    /// keys are read and whether vertical motion is reset, both with a limit of 0.1.
    /// </summary>
    private Transform tfCc;
    /// <summary>
    /// Set in Awake. With more than one PlayerInput in the scene, the last one to wake is stored.
    /// PropRamp reaches Jump through it.
    /// </summary>
    public static PlayerInput instace;

    // 键盘输入
    private bool anyKeyInput;
    /// <summary>
    /// Horizontal axis value kept from the previous input frame. KeyInput changes lane only when
    /// the axis moves away from this value in a new direction, so holding a direction moves one
    /// lane, not one lane per frame.
    /// </summary>
    private float hInputRaw;
    private float hInputNew;
    /// <summary>
    /// Delta time of the current frame, read once in MoveForward and used for both the forward step
    /// and gravity.
    /// </summary>
    private float cfs;
#endregion

#region Delegate Method
    // 触发确认事件
    private void OnCommandOk(object sender, System.EventArgs e)
    {
        if (CommandOkEvent != null)
            CommandOkEvent(sender, e);
    }

    // 触发撤消事件
    private void OnCommandCancel(object sender, System.EventArgs e)
    {
        if (CommandCancelEvent != null)
            CommandCancelEvent(sender, e);
    }
#endregion

#region Unity Event
    // 脚本销毁前调用
    private void OnDestroy()
    {
        // The event fields are passed by ref, so ShareUtil works on the delegate stored behind
        // each event.
        ShareUtil.ClearEventLinker(ref CommandOkEvent);
        ShareUtil.ClearEventLinker(ref CommandCancelEvent);
    }

    // 对象初始化
    private void Awake()
    {
        // The static reference is overwritten by every instance that wakes.
        instace = this;

        // Needs a CharacterController on the same GameObject. Without one, GetComponent returns
        // null and the next line throws.
        goCc = GetComponent<CharacterController>();
        tfCc = goCc.transform;
    }
#endregion

#region External Method
    // 玩家界面操作还原
    public void Reset()
    {
        // Returns the car's target to the middle lane and clears pending commands and key timers.
        // preLaneIdx, hInputRaw and moveDir keep their values until DoUpdate runs again.
        nowLaneIdx = 2;
        cmdDirection = DirectionInput.Null;
        cmdOk = false;
        cmdCancel = false;
        keyLeftTime = 0f;
        keyRightTime = 0f;
    }

    // 协程方式
    public System.Collections.IEnumerator UpdateInput()
    {
        // Runs DoUpdate once per frame for as long as the coroutine lives. Yielding 0 resumes it
        // on the next frame.
        while (true)
        {
            DoUpdate();
            yield return 0;
        }
    }

    // 直接调用方式
    public void DoUpdate()
    {
        // 游戏退出
        if (KeyCancel())
        {
            // Cancel is checked before the pause test, so Escape or gamepad button 1 still raises
            // CommandCancelEvent while paused. The rest of the frame is then skipped, including
            // movement.
            OnCommandCancel(this, null);
            return;
        }

        // 游戏暂停中，按键无效
        if (PlayerCache.instance.gamePause)
        {
            return;
        }

        // 翻滚动作
        PlayerController.instance.MoveRoll();

        // Snapshot taken before input is read. A side collision in MoveForward can then restore
        // the lane the car held at the start of this frame.
        preLaneIdx = nowLaneIdx;

        // 输入控制，金手指无效、道具加速无效
        if (PlayerCache.instance.oilRate > 0 && tfCc.position.y <= 0.1f)
        {
            // Lane keys are read only while oilRate is above zero and the car is within 0.1 of the
            // ground, so no lane change starts while airborne.
            KeyInput();
        }

        // 跑位动作
        float addX = laneX[nowLaneIdx] - this.transform.position.x;
        // addX is the signed distance from the car to the target lane's x. Within 0.05 the car is
        // snapped onto the lane and makes no sideways step. Otherwise the step is the fraction
        // changeLaneSpeed * deltaTime of the remaining gap. For example, going from lane 2 to lane
        // 3 (2.5 units) with speed 0.8 and a 0.02 s frame, the first step is 0.04, and each later
        // step shrinks as the gap closes.
        if (addX != 0)
        {
            if (Mathf.Abs(addX) < 0.05f)
            {
                addX = 0f;
                this.transform.position = new Vector3(laneX[nowLaneIdx], this.transform.position.y, this.transform.position.z);
            }
            else
            {
                addX = Mathf.Lerp(0f, addX, changeLaneSpeed * Time.deltaTime);
            }
        }
        // moveDir.x is a per-frame displacement and is applied only by goCc.Move inside
        // MoveForward. With realSpeed at zero the car does not slide sideways either.
        moveDir.x = addX;

        // 角色移动
        if (PlayerCache.instance.realSpeed > 0f)
            MoveForward();
    }

    // 强制跳跃运动(跳板触发)
    public void Jump()
    {
        // Sets the vertical per-frame displacement from the current height. At y = 0 with
        // jumpValue 5 and a 0.02 s frame, the car rises 0.1 per frame. MoveForward then subtracts
        // gravity * deltaTime from that value every frame until it turns negative. A higher
        // starting y gives a stronger lift.
        moveDir.y = (goCc.transform.position.y + jumpValue) * Time.deltaTime;
    }
#endregion

#region Input Handle
    private void KeyCodeInput()
    {
    }

    // 长按输入
    private void LongKeyInput()
    {
        bool keyPress = Input.anyKey;
        bool keyDown = Input.anyKeyDown;

        if (!keyPress && !keyDown)
        {
            if (keyHoldStep != -1)
            {
                keyLeftTime = 0f;
                keyRightTime = 0f;
                keyHoldStep = -1;
            }
        }
        else
        {
            float hInputRaw = Input.GetAxisRaw("Horizontal");
            if (keyDown || (hInputRaw == 0f && keyHoldStep != -1))
            {
                keyLeftTime = 0f;
                keyRightTime = 0f;
                keyHoldStep = -1;
            }

            if (hInputRaw < 0f)
            {
                if (keyDown)
                {
                    OnKeyLeft();
                }
                else if (keyPress)
                {
                    keyLeftTime += Time.deltaTime;
                }
            }
            else if (hInputRaw > 0f)
            {
                if (keyDown)
                {
                    OnKeyRight();
                }
                else if (keyPress)
                {
                    keyRightTime += Time.deltaTime;
                }
            }

            if (keyPress && !keyDown)
            {
                // 长按处理
                if (keyLeftTime >= keyHoldTime[keyHoldStep + 1])
                {
                    keyLeftTime -= keyHoldTime[keyHoldStep + 1];
                    if (keyHoldStep < keyHoldTime.Length - 2)
                        keyHoldStep++;
                    OnKeyLeft();
                }

                // 长按处理
                if (keyRightTime >= keyHoldTime[keyHoldStep + 1])
                {
                    keyRightTime -= keyHoldTime[keyHoldStep + 1];
                    if (keyHoldStep < keyHoldTime.Length - 2)
                        keyHoldStep++;
                    OnKeyRight();
                }
            }

            // 正常单击
            if (keyDown && KeyOK())
            {
                OnCommandOk(this, null);
            }
        }
    }

    // 键盘输入
    private void KeyInput()
    {
        // On a key-down frame, the OK keys raise CommandOkEvent and the arrow keys change lane at
        // once. The direction is recorded in hInputNew, and the end of the method copies it into
        // hInputRaw, so the held arrow is not counted again by the axis path on the next frame.
        anyKeyInput = Input.anyKeyDown;

        if (anyKeyInput)
        {
            // ok key
            if (KeyOK())
            {
                OnCommandOk(this, null);
            }

            // direction key
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                hInputNew = -1f;
                OnKeyLeft();
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                hInputNew = 1f;
                OnKeyRight();
            }
        }
        else    // for multi-key input
        {
            // On frames without a key-down, the Horizontal axis is polled. A lane change fires
            // only when the axis turns negative from a non-negative value, or positive from a
            // non-positive one. The early return stores the value in hInputRaw, so a held stick or
            // key moves one lane only.
            hInputNew = Input.GetAxisRaw("Horizontal");
            if (hInputNew != 0f)
            {
                if (hInputNew < 0f && hInputRaw >= 0f)
                {
                    OnKeyLeft();
                }
                else if (hInputNew > 0f && hInputRaw <= 0f)
                {
                    OnKeyRight();
                }
                hInputRaw = hInputNew;
                hInputNew = 0f;
                return;
            }
        }

        // Reached on key-down frames and whenever the axis reads zero. Copying hInputNew into
        // hInputRaw means a released axis (0) rearms the next press in either direction.
        if (hInputRaw != hInputNew)
        {
            hInputRaw = hInputNew;
        }
    }

    // 触屏输入
    private void TouchInput()
    {
        if (!touchInput) {
			return;
        }

        // (1) 记录当前点位置
        if (Input.GetMouseButtonDown(0))
        {
            nowMousePos = Input.mousePosition;
            activeInput = true;
        }

        // (2) get input
        if (Input.GetMouseButton(0))
        {
            if (activeInput)
            {
                if (Input.mousePosition.x - nowMousePos.x > 40)
                {
                    cmdDirection = DirectionInput.Right;
                    activeInput = false;
                }
                else if (Input.mousePosition.x - nowMousePos.x < -40)
                {
                    cmdDirection = DirectionInput.Left;
                    activeInput = false;
                }
                else if (Input.mousePosition.y - nowMousePos.y > 40)
                {
                    cmdDirection = DirectionInput.Up;
                    activeInput = false;
                }
                else if (Input.mousePosition.y - nowMousePos.y < -40)
                {
                    cmdDirection = DirectionInput.Down;
                    activeInput = false;
                }

                switch (cmdDirection)
                {
                    case DirectionInput.Right:
                        OnKeyRight();
                        break;
                    case DirectionInput.Left:
                        OnKeyLeft();
                        break;
                }
            }
            else
            {
                cmdDirection = DirectionInput.Null;
            }
        }

        // (3) 恢复默认输入
        if (Input.GetMouseButtonUp(0))
        {
            cmdDirection = DirectionInput.Null;
        }

        nowMousePos = Input.mousePosition;
    }

    // 滑动角度判断
    private void DirectionAngleInput()
    {
        if (!touchInput) {
            return;
        }

        // (1) 记录当前点位置
        if (Input.GetMouseButtonDown(0))
        {
            nowMousePos = Input.mousePosition;
            activeInput = true;
        }

        // (2) get input
        if (Input.GetMouseButton(0) && activeInput)
        {
            float angle = GetAngle(nowMousePos, Input.mousePosition);
            Debug.Log(angle);

            // 右
            if (Input.mousePosition.x - nowMousePos.x > 20)
            {
                if (angle < 45f && angle > -45f)
                {
                    cmdDirection = DirectionInput.Right;
                    activeInput = false;
                }
                else if (angle >= 45f)
                {
                    cmdDirection = DirectionInput.Up;
                    activeInput = false;
                }
                else if (angle <= -45f)
                {
                    cmdDirection = DirectionInput.Down;
                    activeInput = false;
                }
            }
            //左
            else if (Input.mousePosition.x - nowMousePos.x < -20)
            {
                if (angle < 45f && angle > -45f)
                {
                    cmdDirection = DirectionInput.Left;
                    activeInput = false;
                }
                else if (angle >= 45f)
                {
                    cmdDirection = DirectionInput.Down;
                    activeInput = false;
                }
                else if (angle <= -45f)
                {
                    cmdDirection = DirectionInput.Up;
                    activeInput = false;
                }
            }
            //上
            else if (Input.mousePosition.y - nowMousePos.y > 20)
            {
                if (Input.mousePosition.x - nowMousePos.x > 0) //上右
                {
                    if (angle > 45f && angle <= 90f)
                    {
                        cmdDirection = DirectionInput.Up;
                        activeInput = false;
                    }
                    else if (angle <= 45f && angle >= -45f)
                    {
                        cmdDirection = DirectionInput.Right;
                        activeInput = false;
                    }
                }
                else if (Input.mousePosition.x - nowMousePos.x < 0)//上左
                {
                    if (angle < -45f && angle >= -89f)
                    {
                        cmdDirection = DirectionInput.Up;
                        activeInput = false;
                    }
                    else if (angle >= -45f)
                    {
                        cmdDirection = DirectionInput.Left;
                        activeInput = false;
                    }
                }
            }
            //下
            else if (Input.mousePosition.y - nowMousePos.y < -20)
            {
                if (Input.mousePosition.x - nowMousePos.x > 0)//下右
                {
                    if (angle > -89f && angle < -45f)
                    {
                        cmdDirection = DirectionInput.Down;
                        activeInput = false;
                    }
                    else if (angle >= -45f)
                    {
                        cmdDirection = DirectionInput.Right;
                        activeInput = false;
                    }
                }
                else if (Input.mousePosition.x - nowMousePos.x < 0)//下左
                {
                    if (angle > 45f && angle < 89f)
                    {
                        cmdDirection = DirectionInput.Down;
                        activeInput = false;
                    }
                    else if (angle <= 45f)
                    {
                        cmdDirection = DirectionInput.Left;
                        activeInput = false;
                    }
                }
            }

            switch (cmdDirection)
            {
                case DirectionInput.Right:
                    OnKeyRight();
                    break;
                case DirectionInput.Left:
                    OnKeyLeft();
                    break;
            }
        }

        // (3) 恢复默认输入
        if (Input.GetMouseButtonUp(0))
        {
            cmdDirection = DirectionInput.Null;
            activeInput = false;
        }
    }

    // 获取鼠标滑动角度
    public static float GetAngle(Vector3 from, Vector3 to)
    {
        // Returns the angle of the drag against the horizontal, in degrees between -90 and 90,
        // taken from the arctangent of dy/dx. From (0,0) to (10,10) gives 45. From (0,0) to
        // (-10,10) gives -45, because the slope's sign does not show which way along x the drag
        // went.
        Vector3 selfPos = Vector3.zero;
        selfPos.x = to.x;
        selfPos.y = from.y;

        float tVec_y = to.y - selfPos.y;
        float tVec_x = selfPos.x - from.x;
        float tagSlope;
        tagSlope = tVec_y / tVec_x;
        return RadToDegree(Mathf.Atan(tagSlope));
    }
    
    public static float RadToDegree(float radians)
    {
        // Converts radians to degrees, with pi taken as 3.1415926.
        return radians * 180 / 3.1415926f;
    }

    // 键盘ok
    private bool KeyOK()
    {
        // Each of these keys counts as OK only on the frame it goes down, so holding a key raises
        // one event.
        return Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown((KeyCode)10);
    }

    // 键盘cancel
    private bool KeyCancel()
    {
        // Escape or gamepad button 1, again only on the frame the key goes down.
        return Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton1);
    }

    // 向左运动逻辑
    private void OnKeyLeft()
    {
        // TurnLeft is requested only when a lane exists to the left. At lane 0 the car makes no
        // turn, and the index stays 0 after clamping. The -= inside the Clamp argument changes
        // nowLaneIdx first, then the clamped value is written back.
        if (nowLaneIdx > 0)
        {
            PlayerController.instance.TurnLeft();
        }
        nowLaneIdx = Mathf.Clamp(nowLaneIdx -= 1, 0, laneX.Length - 1);
    }

    // 向右运动逻辑
    private void OnKeyRight()
    {
        // Mirror of OnKeyLeft: at the last lane no turn is requested, and the index stays at
        // laneX.Length - 1.
        if (nowLaneIdx < laneX.Length - 1)
        {
            PlayerController.instance.TurnRight();
        }
        nowLaneIdx = Mathf.Clamp(nowLaneIdx += 1, 0, laneX.Length - 1);
    }

    // 角色前进
    private void MoveForward()
    {
        cfs = Time.deltaTime;

        // 计算移动位置
        moveDir.z = PlayerCache.instance.realSpeed * cfs;

        // 计算下一帧车体是否离地
        if (tfCc.position.y <= 0.1f && goCc.isGrounded && moveDir.y <= 0f)
        {
            // On the ground, vertical motion is reset, so gravity does not build up while driving;
            // a jump that has just set it rising is kept. In the air, moveDir.y keeps shrinking by
            // gravity * deltaTime every frame, so the fall speeds up.
            moveDir.y = 0f;
        }
        moveDir.y -= gravity * cfs;

        // 实施位置变化，并跳位判断
        CollisionFlags flags = goCc.Move(moveDir);
        // A side hit during the move means the lane change ran into something. The target goes
        // back to the lane from the start of the frame, and the easing in DoUpdate steers the car
        // back on later frames.
        if ((flags & CollisionFlags.Sides) != 0)
        {
            nowLaneIdx = preLaneIdx;
        }
    }
#endregion
}
