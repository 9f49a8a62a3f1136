/*
 * A timer driven by the caller's Update: after Start, Update(deltaTime) adds up the time and raises
 * tick each time the interval passes; without repeat it stops after the first tick.
 */
public class Timer
{
	public event System.Action tick;

	private float interval;
	private bool repeat;
	private float elapsed;
	private bool running;

	public Timer(float seconds, bool repeat)
	{
		this.interval = seconds;
		this.repeat = repeat;
	}

	public void Start()
	{
		elapsed = 0f;
		running = true;
	}

	public void Update(float deltaTime)
	{
		if (!running)
			return;

		elapsed += deltaTime;
		if (elapsed < interval)
			return;

		elapsed -= interval;
		running = repeat;
		if (tick != null)
			tick();
	}
}
