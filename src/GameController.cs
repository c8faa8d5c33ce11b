public static class GameController {

	public static bool isWatcher;		// the user watches the game and has no place
}
