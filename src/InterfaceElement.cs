/// <summary>
/// Names fourteen interface elements, from the blinds and carousel to the fog.
/// </summary>
public enum InterfaceElement
{
	Blinds,
	Carousel,
	PauseButton,
	RetryPanel,
	XPLabel,
	LeaderboardsButton,
	GreyEffect,
	ScratchEffect,
	SettingsPanel,
	Stash,
	Darkness,
	ActionButton,
	StarIndicator,
	Fog
}
