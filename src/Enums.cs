/// <summary>
/// Tests show MENU on the theme menu, WAIT for input, and FAIL when no move is left.
/// </summary>
public enum MAP_STATE {
	MENU,
	WAIT,
	MOVE,
	SUCCESS,
	FAIL,
}

public enum DIR {
	LEFT,
	RIGHT,
	UP,
	DOWN,
}
