/// <summary>
/// Names the car actions, from Turbo and Jump to Rewind and Energize.
/// </summary>
public enum CarActionType
{
	Turbo,
	TimeToughen,
	Jump,
	Hover,
	Rewind,
	SlowMotion,
	Energize
}
