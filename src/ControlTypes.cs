/// <summary>
/// Names three control schemes: swipe, button and left/right input.
/// </summary>
public enum ControlTypes
{
	Swipe,
	Button,
	Left_Right
}
