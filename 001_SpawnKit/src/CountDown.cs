
/// <summary>
/// Counts down whole seconds while the caller calls Update every frame. _curCountdown holds the
/// state: a positive value means running, and -1 means stopped, paused or finished. The count
/// callback gets the current count on the first Update and after each elapsed second. The finish
/// callback replaces the report of 0. For example, a count of 3 reports 3, 2 and 1 about a second
/// apart, then finishes.
/// </summary>
public class CountDown
{
    private CountCallBack _countCallBack;
    private FinishCallBack _finishCallBack;
    private float _curTimer;
    private int _curCountdown;
    private int _preCountdown;
    private bool _isFirst = true;

    /// <summary>
    /// A count of 0 makes Start do nothing, so Update stays idle until Start is called with a
    /// positive count.
    /// </summary>
    public CountDown(FinishCallBack finishCallback, CountCallBack countOneCallback)
        : this(0, finishCallback, countOneCallback)
    { }
    public CountDown(int count, FinishCallBack finishCallback)
        : this(count, finishCallback, null)
    { }
    public CountDown(int count, FinishCallBack finishCallBack, CountCallBack countCallBack = null)
    {
        _countCallBack = countCallBack;
        _finishCallBack = finishCallBack;
        _isFirst = true;
        Start(count);
    }

    public void Start(int count)
    {
        // A zero or negative count is ignored and leaves any running countdown untouched.
        if (count > 0)
        {
            _curCountdown = count;
            _curTimer = 0;
            _isFirst = true;
        }
    }

    /// <summary>
    /// This restores the count saved by Pause, and _curTimer is kept, so the partial second carries
    /// over. Without an earlier Pause it restores 0, which stays idle.
    /// </summary>
    public void Resume()
    {
        _curCountdown = _preCountdown;
    }

    public void Pause()
    {
        _preCountdown = _curCountdown;
        _curCountdown = -1;
    }

    public void Stop()
    {
        _curCountdown = -1;
    }

    public void Update()
    {
        if (_curCountdown <= 0)
        {
            return;
        }
        if (_isFirst)
        {
            _isFirst = false;
            CountdownCallback();
        }
        _curTimer += UnityEngine.Time.deltaTime;
        // The strict > 1 means each tick takes slightly more than one second of accumulated
        // deltaTime.
        if (_curTimer > 1 && _curCountdown >= 1)
        {
            _curTimer = 0;
            _curCountdown--;
            if (_curCountdown == 0)
            {
                // Setting -1 instead of leaving 0 makes IsFinish true and stops further Updates.
                _curCountdown = -1;
                if (_finishCallBack != null)
                {
                    _finishCallBack();
                }
            }
            else
            {
                CountdownCallback();
            }
        }
    }

    public bool IsFinish()
    {
        // This is true after finishing, Stop or Pause. It is false for an unstarted count of 0,
        // since 0 is not below 0.
        return _curCountdown < 0;
    }

    private void CountdownCallback()
    {
        if (_countCallBack != null)
        {
            _countCallBack(_curCountdown);
        }
    }

    public delegate void CountCallBack(int currentCount);

    public delegate void FinishCallBack();
}
