/// <summary>
/// Three stances, numbered in order: DefaultWander 0, FollowTeamLeader 1, StandGround 2.
/// </summary>
public enum StanceType
{
	DefaultWander,
	FollowTeamLeader,
	StandGround,
}
