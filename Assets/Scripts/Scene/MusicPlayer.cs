/*
 * Plays background music through one AudioSource, stepping through the Songs array either in order
 * or at random while skipping null clips and recently played indices. Start registers the player
 * with SceneMain, picks a random start index and plays it. With more than one song, a coroutine
 * polls every half second and plays the next song once the source stops. PreviousSongs is cleared
 * when it holds as many entries as there are non-null clips. StartFadeOut lowers the volume each
 * frame through a kTimer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MusicPlayer : MonoBehaviour
{
	public AudioSource TheAudioSource = null;
	public AudioClip[] Songs = null;
	public bool PickRandomSong = false;
	public int CurrentIndex = 0;
	public List<int> PreviousSongs = new List<int>();
	
	bool isLooping = false;
	kTimer FadeOut = null;
	
	// Use this for initialization
	void Start()
	{
		SceneMain.Instance.TheMusicPlayer = this;
		CurrentIndex = GetRandomIndex();
		PlayNextSong();
		if (isLooping==false)
			StartCoroutine(CheckSongFinished());
	}
	
	int GetRandomIndex()
	{
		// Random.Range with int arguments excludes the upper bound, so UpperBound+1 equals the
		// array length: with 4 songs the result is 0 to 3.
		return Random.Range(0, Songs.GetUpperBound(0) + 1);
	}
	
	void PlayNextSong()
	{
		if (PickRandomSong)
		{
			if (Songs.GetUpperBound(0)!=0)
			{
				CurrentIndex = GetRandomIndex();
				
				// make sure we don't play the same song that we've previously played
				while ((PreviousSongs.Contains(CurrentIndex)==true) || (Songs[CurrentIndex]==null))
				{
					CurrentIndex = GetRandomIndex();
				}				
			}else
			{
				CurrentIndex = 0;
			}
			
			PlaySong(Songs[CurrentIndex]);
		}else
		{
			while (Songs[CurrentIndex]==null)
			{
				CurrentIndex++;
				if (CurrentIndex>Songs.GetUpperBound(0))
					CurrentIndex = 0;
			}
		
			PlaySong(Songs[CurrentIndex]);
		}
		
		PreviousSongs.Add(CurrentIndex);
		
		// reset previous list
		if (PreviousSongs.Count>=System.Array.FindAll(Songs, song => song!=null).Length)
		{
			PreviousSongs = new List<int>();
		}
		
		// Moves past the song just played and wraps to 0, so the ordered path resumes at the next
		// clip; the random path overwrites this index anyway.
		CurrentIndex++;
		if (CurrentIndex>Songs.GetUpperBound(0))
			CurrentIndex = 0;
		
	}
	
	void PlaySong(AudioClip theClip)
	{
		// A single-song array loops its clip, so Start never launches the CheckSongFinished
		// polling for it.
		isLooping = Songs.GetUpperBound(0)==0;
		
		TheAudioSource.loop = isLooping;
		TheAudioSource.clip = theClip;
		TheAudioSource.volume = Globals.options!=null ? Globals.options.MusicVolume : 1.0f;
		TheAudioSource.spatialBlend = 0;
		TheAudioSource.Play();
	}
	
	public void UpdateVolume()
	{
		if (TheAudioSource!=null && Globals.options!=null)
			this.TheAudioSource.volume = Globals.options.MusicVolume;
	}
	
	public void StartFadeOut(float theTime)
	{
		FadeOut = new kTimer();
		FadeOut.Start(theTime);
		StartCoroutine(FadeOutUpdate());
	}
	
	IEnumerator CheckSongFinished()
	{
		while (true)
		{
			yield return new WaitForSeconds(0.5f);
			if (isLooping==false && TheAudioSource.isPlaying==false)
			{
				PlayNextSong();
			}
		}
	}
	
	IEnumerator FadeOutUpdate()
	{
		while (FadeOut!=null)
		{
			yield return null;
			FadeOut.Update();
			
			TheAudioSource.volume = Globals.options.MusicVolume * FadeOut.GetPercentageInv();
		
			if (FadeOut.IsFinished()==true)
				FadeOut = null;
		}
	}
}
