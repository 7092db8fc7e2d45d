/// <summary>
/// Purchase state values with implicit integers, from PENDING as 0 to FAIL as 3.
/// </summary>
public enum UnibillState : int {
	PENDING,
	SUCCESS,
	SUCCESS_WITH_ERRORS,
	FAIL,
}
