/// <summary>
/// Stored as an int in the costume table; 0 is a costume without a skill.
/// </summary>
public enum COSTUME_SKILL_TYPE
{
	NONE,
	ADD_SCORE,
	ADD_MATERIALS,
	ADD_MAGNET_TIME,
}
