/*
 * Pool of audio sources plus the shared sound clips, registered on SceneMain in Awake.
 * GetNextAudioSource rotates through the pool, skipping looping sources that are still playing.
 * The play methods apply the volume option and force 2D playback.
 */
using UnityEngine;

public class SoundCore : MonoBehaviour {

	public AudioClip SoundTileMatch;
	public AudioClip SoundTileMatch2;
	public AudioClip SoundTileHit1;
	public AudioClip SoundTileHit2;
	public AudioClip SoundBoardFinished;
	public AudioClip SoundGotStar;
	public AudioClip SoundHint;
	public AudioClip SoundStar;
	public AudioSource[] AudioSources;

	/// <summary>
	/// Index of the last source handed out; starting at -1 makes the first call begin at element 0.
	/// </summary>
	int PreviousAudioSourceIndex = -1;

	void Awake()
	{
		SceneMain.Instance.TheSoundCore = this;
	}

	public AudioSource GetNextAudioSource() // returns the next non-playing audio source, prevents too many audio sources playing at once.
	{
		AudioSource theSource = null;

		for ( int index = 0; index <= AudioSources.GetUpperBound(0); index++ )
		{
			PreviousAudioSourceIndex++;
			if ( PreviousAudioSourceIndex > AudioSources.GetUpperBound(0) )
			{
				PreviousAudioSourceIndex = 0;
			}
			theSource = AudioSources[PreviousAudioSourceIndex];
			// Only looping sources that are playing get skipped, so a one-shot still playing can
			// be handed out and restarted. A null slot ends the search and is returned as null.
			if ( theSource != null && theSource.loop && theSource.isPlaying == true )
			{
				theSource = null;
			}
			else
			{
				break;
			}
		}

		// If every source was a playing loop, the index has gone fully round and the same slot as
		// the previous call is returned.
		if ( theSource == null )
		{
			theSource = AudioSources[PreviousAudioSourceIndex];
		}

		return theSource;
	}

	public void PlaySound(AudioSource theSound) // plays a sound
	{
		if ( theSound != null )
		{
			theSound.volume = Globals.options.SoundVolume;
			// A spatialBlend of 0 makes the source fully 2D, so its position does not change what
			// is heard.
			theSound.spatialBlend = 0;
			theSound.Play();
		}
	}

	public void PlaySoundDelayed(AudioSource theSound, float delay) // plays a sound
	{
		if ( theSound != null )
		{
			theSound.volume = Globals.options.SoundVolume;
			theSound.spatialBlend = 0;
			theSound.PlayDelayed(delay);
		}
	}

}
