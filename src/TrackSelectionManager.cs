/*
 * Switches the active level track. Every index change goes through LoadTrack, which saves the
 * index when allowed, refreshes the atmosphere, activates only the chosen track (optionally
 * clearing ghosts, cars, pickups, mascots and signs first), and refreshes the level label, channel
 * sprite and main menu. The static instance is set in Awake so other components can call in, and
 * static helpers count how many cars have solved a track.
 */
using UnityEngine;

public class TrackSelectionManager : MonoBehaviour {
	
	public static TrackSelectionManager instance;
	
	public Game game;
	public GUIController gui;
	public TextMesh textLabel;
	
	public TitleWheelSpin tvCamera;
	
	void Awake() {
		instance = this;
	}

	// Use this for initialization
	void Start () {
		UpdateTrackModel( true );
		UpdateTrackGUI();
	}
	
	void OnEnable() {
		UpdateTrackGUI();
	}
	
	public void PreviousTrack() {
		IncrementTrack( -1 );
		AnalyticsHelper.LogUITap( "Previous Track" );
	}
	
	public void NextTrack() {
		IncrementTrack( 1 );
		AnalyticsHelper.LogUITap( "Next Track" );
	}
	
	public void LoadTrack( int index, bool clearStuff ) {
		game.trackIndex = index;
		SaveCurrentTrackIndexIfUnlocked();
		game.UpdateAtmosphere();
		UpdateTrackModel( true, clearStuff );
		UpdateTrackGUI();
		GUIController.instance.UpdateMainMenu();
	}
	
	public void IncrementTrack( int offset, bool clearStuff = true ) {
		// Adding Length before the modulo keeps the result non-negative when stepping back from 0;
		// with 5 tracks, (0 - 1 + 5) % 5 = 4. This holds for offsets no lower than -Length.
		LoadTrack( ( game.trackIndex + offset + game.tracks.Length ) % game.tracks.Length, clearStuff );
	}
	
	public void UpdateTrackGUI() {
		int trackDisplayNumber = 1 + game.trackIndex;
		string levelString = "LEVEL ";
		// Level 1 alone gets an extra space, producing "LEVEL  1".
		if( trackDisplayNumber == 1 ) levelString += " ";
		levelString += trackDisplayNumber;
		textLabel.text = levelString;
		// Indexes the sprite array by track index, so it needs at least one sprite per track.
		gui.channelIdent.sprite = gui.channelIdentSprites[ game.trackIndex ];
		gui.UpdateActionButtonAppearance();
	}
	
	public void UpdateTrackModel( bool displayHighscores, bool clearStuff = true ) {
		if( clearStuff ) {
			for( int i = 0; i < game.ghosts.Count; i ++ ) {
				TrashMan.despawn( game.ghosts[i].gameObject );
			}
			game.ghosts.Clear();
			game.car.gameObject.SetActive( false );
			for( int i = 0; i < game.car.carModels.Length; i ++ ) {
				game.car.carModels[i].SetActive( false );
			}
			WheelCar[] wheelCars = WheelCarSelector.instance.wheelCars;
			for( int i = 0; i < wheelCars.Length; i ++ ) {
				wheelCars[i].actualCar.gameObject.SetActive( false );
			}
			
			game.pickupManager.gameObject.SetActive( false );
			// Only the mascots of the current track index are hidden here.
			GameObject[] mascots = game.tracks[game.trackIndex].conditionMascots;
			for( int i = 0; i < mascots.Length; i ++ ) {
				mascots[i].SetActive( false );
			}
			
			game.holeInTheGround.SetActive( false );
			game.ghostsSpawned = 0;
			MissionFlowManager.instance.exitSign.SetActive( false );
			
			game.scoreDisplay.SetTimerText( true );
			
			if( displayHighscores ) {
				HighscoreHelper.instance.DisplayLocalHighscores();
			}
		}
		// Runs whether or not clearing happened, leaving exactly the track at trackIndex active.
		for( int t = 0; t < game.tracks.Length; t ++ ) {
			game.tracks[t].gameObject.SetActive( t == game.trackIndex );
		}
	}
	
	private void SaveCurrentTrackIndexIfUnlocked() {
		// Indexes above Persistence.LVL are shown but not saved, so browsing ahead leaves the
		// stored track unchanged.
		if( game.trackIndex <= Persistence.LVL ) Persistence.CurrentTrackIndex = game.trackIndex;
	}
	
	public static int GetTrackSolveCount( int trackIndex ) {
		int solveCount = 0;
		for( int i = 0; i < WheelCarSelector.instance.wheelCars.Length; i ++ ) {
			CarVariation car = WheelCarSelector.instance.wheelCars[i].actualCar;
			// A track counts as solved for a car when it and the next one are both unlocked,
			// wrapping by that car's unlockedTracks length; with 4 entries, track 3 checks entries
			// 3 and 0.
			int nextTrackIndex = ( trackIndex + 1 ) % car.unlockedTracks.Length;
			if( car.unlockedTracks[trackIndex] && car.unlockedTracks[nextTrackIndex])
				solveCount ++;
		}
		return solveCount;
	}
	
	public static int GetCurrentTrackSolveCount() {
		return GetTrackSolveCount( Game.instance.trackIndex );
	}
}
