/// <summary>
/// Screen states; MissionFlowManager counts Play and Pause as a run underway.
/// </summary>
public enum GameStates
{
	MainMenu,
	CarSelection,
	Play,
	Pause,
	GameOver,
	GameWon,
	ObjectiveReview,
	Advance,
	Retry,
	BribeTheGame,
	SpinTheWheel
}
