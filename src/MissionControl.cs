/*
 * Registers itself as the static instance and gathers the Mission components among its children.
 * Each frame it marks the game's current mission finished once that mission's conditions pass.
 */
using UnityEngine;

public class MissionControl : MonoBehaviour {
    public static MissionControl instance;

    private Game game;

    private Mission[] missions;

    void Awake() {
        instance = this;
        missions = GetComponentsInChildren<Mission>();
    }

    void Start() {
        game = Game.instance;
    }

    void Update() {
        // Checking completed means Finish is called once, until Begin clears the flag again.
        if(game.currentMission && !game.currentMission.completed) {
            if(game.currentMission.IsMissionFinished()) game.currentMission.Finish();
        }
    }

    public void ThrowAwayAllCopCars() {
        foreach(Ghost ghost in game.ghosts) {
            ghost.ThrowAway();
        }
    }
}
