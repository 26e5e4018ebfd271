/*
 * Checks that a start counts the session and opens car selection, and that a restart keeps the
 * count, stashed cash and bought car.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void Start_CountsTheSessionRestoresSavesAndEntersCarSelection()
	{
		using (var s = new Session())
		{
			Assert.Equal(GameStates.CarSelection, Session.State);
			Assert.Equal(1, Persistence.SessionCount);
			s.Do("click Car muscle", "wait 1", "tap Buy", "wait 1", "tap GO");
			int cash = Persistence.StashedCash;
			s.Restart();
			Assert.Equal(GameStates.CarSelection, Session.State);
			Assert.Equal(2, Persistence.SessionCount);
			Assert.Equal(cash, Persistence.StashedCash);
			// With no commands, Do returns only the status line.
			Assert.Contains("car muscle", s.Do());
		}
	}
}
