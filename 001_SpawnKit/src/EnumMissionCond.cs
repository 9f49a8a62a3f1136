/*
 * Mission goal types: the EvalType codes of StaticMissionEvalItem.
 */
public enum EnumMissionCond
{
	Distance = 1,	// 距离
	Time = 2,		// 时间
	Rank = 4,		// 名次
}
