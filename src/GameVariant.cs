/// <summary>
/// Names four free build variants: iOS, standard, tvOS and Android.
/// </summary>
public enum GameVariant
{
	iOSFree,
	standardFree,
	tvOSFree,
	AndroidFree
}
