/*
 * Holds one mission's win conditions and checks them against the game's shared counters. Begin
 * makes this the game's current mission and restarts the game. Finish only sets the completed
 * flag.
 */
using UnityEngine;

public class Mission : MonoBehaviour {
    private Game game;

    public bool completed = false;
    public GameObject arena;
    public PickupRuleset ruleset;
    public string description;

    [Header("Conditions")]
    public int lapCondition;
    public int timeCondition;
    public int killCondition;
    public Pickup[] itemCondition;
    public bool[] itemsObtained;

    void Start() {
        game = Game.instance;
        // itemsObtained is sized here to match itemCondition, so each required pickup's flag
        // shares its index; IsMissionFinished relies on Start having run first.
        itemsObtained = new bool[itemCondition.Length];
    }

    public void Begin() {
        completed = false;
        game.currentMission = this;
        game.Restart(true, true);
    }

    public void Finish() {
        completed = true;
    }

    public bool IsMissionFinished() {
        bool passesTest = true;

        // A lap, time or kill condition of zero or less is skipped, so a mission with none set and
        // no items passes at once.
        if(lapCondition > 0) passesTest = passesTest && game.arenaLaps >= lapCondition;
        if(timeCondition > 0) passesTest = passesTest && game.gameTime >= timeCondition;
        if(killCondition > 0) passesTest = passesTest && game.ghostsBusted >= killCondition;

        for(int i = 0; i < itemCondition.Length; ++i) {
            passesTest = passesTest && itemsObtained[i];
        }

        return passesTest;
    }
}
