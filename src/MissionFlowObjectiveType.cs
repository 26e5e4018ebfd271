/// <summary>
/// Objective kinds; every kind but Advance is solved by MissionFlowManager once complete.
/// </summary>
public enum MissionFlowObjectiveType
{
	Kills,
	Time,
	Laps,
	Cops,
	OneRocketKills,
	CashObtained,
	Advance
}
