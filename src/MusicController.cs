/*
 * Shapes the music each frame from game state. A high-pass filter opens up when the game is
 * paused, or as the car slows, and pitch follows game over, rewinding, revival and slow motion.
 */
using UnityEngine;

public class MusicController : MonoBehaviour {
    private Game game;
    private AudioSource source;
    private AudioHighPassFilter highpass;

    public float pitch = 1f;
    public int maxHighpassFrequency = 3000;

    void Start() {
        game = Game.instance;
        source = GetComponent<AudioSource>();
        highpass = GetComponent<AudioHighPassFilter>();
    }

    void Update() {
        if(highpass) {
            if(game.paused) {
                highpass.cutoffFrequency = maxHighpassFrequency;
            }
            else {
                // The target cutoff climbs toward the maximum as actualSpeed falls from 0.3 to 0,
                // squared, and lost life is subtracted from that factor. The cutoff moves toward
                // it at twice the maximum per second.
                highpass.cutoffFrequency = Mathf.MoveTowards(highpass.cutoffFrequency, Mathf.Lerp(1f, maxHighpassFrequency, Mathf.Pow(Mathf.InverseLerp(0.3f, 0f, game.car.actualSpeed), 2f) - (1f - game.car.life)), Time.deltaTime * maxHighpassFrequency * 2f);
            }
        }

        source.pitch = Mathf.Abs(source.pitch) * (game.rewinding ? -1 : 1);
        if(game.gameOver) {
            source.pitch = Mathf.MoveTowards(source.pitch, pitch * game.car.life, Time.deltaTime / (game.car.life > 0.1f ? 1 : 3));
        }
        else {
            source.pitch = pitch;
        }

        // While rewinding, the pitch is reversed if the rewind is taking effect and set to zero
        // otherwise.
        if(game.rewinding) source.pitch *= game.rewindingEffective ? -1 : 0;

        if(game.reviveRewindFramesLeft > 0) {
            source.pitch = Mathf.Abs(source.pitch) * -1f;
        }

        source.pitch *= Mathf.Pow(game.car.slowMotionFactor, 0.33f);
    }
}
