/// <summary>
/// Names the gacha prize kinds: cash, test drive, car unlock, repairs, try again.
/// </summary>
public enum GachaItemTypes
{
	Cash,
	TestDrive,
	UnlockCar,
	FullRepairs,
	TryAgain
}
