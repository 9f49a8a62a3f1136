/*
 * The option RBHttpFacade.Hire and Grow take: what is hired or grown.
 */
public class EnumRole
{
	public const int HERO = 1;	// 人物
	public const int CAR = 2;	// 赛车
}
