/*
 * WAudio steps the music each frame and offers helpers that play a sound effect's clip at a point,
 * on its own source or on a given source. Each helper picks the clip through WGame.RandomBut with
 * the last clip index. WMusic plays a random playlist song whenever its source stops and shows the
 * song's title and artist. While skipTrack is held, volume inputs step the volume, and a short tap
 * skips the track. The volume is saved to PlayerPrefs under "Volume".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WAudio : MonoBehaviour
{
	public WGame game;

	public AudioSource self;

	public WMusic music;

	public WSoundBank universalSounds;

	[HideInInspector]
	public WSong currentSong;

	[HideInInspector]
	public float sfxVolume;

	public WAudio()
	{
		sfxVolume = 0.5f;
	}

	private void Update()
	{
		music.Update();
	}

	public static void PlaySound(WSoundEffect sound, Vector3 position)
	{
		if (sound != null && sound.clips.Length > 0) {
			// currentClip is only recorded when there is more than one clip to choose from.
			int clipIndex = WGame.RandomBut(0, sound.clips.Length, sound.currentClip);
			if (sound.clips.Length > 1) {
				sound.currentClip = clipIndex;
			}
			AudioSource.PlayClipAtPoint(sound.clips[clipIndex], position, sound.volume);
		}
	}

	public void PlaySound(WSoundEffect sound)
	{
		if (sound == null || sound.clips.Length <= 0) {
			return;
		} else {
			// The source's volume is set to 1 so that only sound.volume scales the one-shot, then
			// volume and pitch are restored for the source's other uses.
			float oldVolume = self.volume;
			float oldPitch = self.pitch;
			self.volume = 1f;
			self.pitch = sound.pitch;
			int clipIndex = WGame.RandomBut(0, sound.clips.Length, sound.currentClip);
			if (sound.clips.Length > 1) {
				sound.currentClip = clipIndex;
			}
			self.PlayOneShot(sound.clips[clipIndex], sound.volume);
			self.volume = oldVolume;
			self.pitch = oldPitch;
		}
	}

	public static void PlaySound(WSoundEffect sound, AudioSource source = null)
	{
		// With no source given, nothing plays.
		if (source == null || sound == null || sound.clips.Length <= 0) {
			return;
		} else {
			float oldVolume = source.volume;
			float oldPitch = source.pitch;
			source.volume = 1f;
			source.pitch = sound.pitch;
			int clipIndex = WGame.RandomBut(0, sound.clips.Length, sound.currentClip);
			if (sound.clips.Length > 1) {
				sound.currentClip = clipIndex;
			}
			source.PlayOneShot(sound.clips[clipIndex], sound.volume);
			source.volume = oldVolume;
			source.pitch = oldPitch;
		}
	}

	public static void PlayInterruptible(WSoundEffect sound, AudioSource source = null)
	{
		if (source == null) {
			return;
		} else {
			if (sound.clips.Length <= 0) {
				return;
			} else {
				// Unlike the one-shot helpers, this makes the clip the source's own, so the next
				// call stops it.
				source.Stop();
				int clipIndex = WGame.RandomBut(0, sound.clips.Length, sound.currentClip);
				if (sound.clips.Length > 1) {
					sound.currentClip = clipIndex;
				}
				source.clip = sound.clips[clipIndex];
				source.volume = sound.volume;
				source.pitch = sound.pitch;
				source.Play();
			}
		}
	}

	public void ChangeMusicVolume(float v)
	{
		music.ChangeVolume(v);
	}
}

[System.Serializable]
public class WMusic
{
	public bool enabled;

	public bool play;

	public AudioSource source;

	public List<WSong> playlist;

	[Range(0f, 1f)]
	public float volume;

	public Animator titleAnim;

	public Text title;

	public Text artist;

	public WMultiInput skipTrack;

	public WMultiInput volumeUp;

	public WMultiInput volumeDown;

	public Slider volumeSlider;

	private float skipTrackHeldLength;

	private WSong currentSong;

	private WNetriumMainMenu menu;

	public WMusic()
	{
		enabled = true;
		play = true;
		volume = 1f;
	}

	public void Update()
	{
		if (enabled) {
			if (play && !source.isPlaying) {
				PlayRandom();
			}
			if (skipTrack.IsDown()) {
				// The held time is counted in unscaled time, so it works while paused, and it is
				// capped at 1 second.
				skipTrackHeldLength = Mathf.Clamp01(skipTrackHeldLength + Time.unscaledDeltaTime);
				// Volume inputs are only read while skipTrack is held, so volume steps need skip
				// held down. Each press moves the volume by 0.1 within 0 to 1, so 0.95 plus one
				// step gives 1.
				volumeUp.Update();
				volumeDown.Update();
				float change = 0f;
				if (volumeUp.WasPressed()) {
					change += 0.1f;
				}
				if (volumeDown.WasPressed()) {
					change -= 0.1f;
				}
				ChangeVolume(Mathf.Clamp01(volume + change));
				if (change != 0f) {
					UpdateSlider();
				}
				if (menu) {
					UpdateOptionsSlider();
				}
			}
			if (skipTrack.WasReleased()) {
				// A release under 0.25 s counts as a tap and skips the track; longer holds were
				// for volume.
				if (play && skipTrackHeldLength < 0.25f) {
					PlayRandom();
				}
				skipTrackHeldLength = 0f;
			}
		}
	}

	public void UpdateSlider()
	{
		volumeSlider.value = volume;
		titleAnim.SetTrigger("Slider");
	}

	public void GetOptionsSlider()
	{
		// The menu reference stays null until this runs, and Update only syncs the options slider
		// once it is set.
		menu = Object.FindObjectOfType<WNetriumMainMenu>();
	}

	public void UpdateOptionsSlider()
	{
		if (menu.settings != null && menu.settings.volume != null) {
			menu.settings.volume.value = volume;
		}
	}

	public void Animate()
	{
		title.text = currentSong.title;
		artist.text = currentSong.artist;
		titleAnim.SetTrigger("Animate");
	}

	public void PlayRandom()
	{
		// Passes the current song's index, which is -1 before any song has played.
		PlaySong(WGame.RandomBut(0, playlist.Count, playlist.IndexOf(currentSong)));
	}

	public void PlaySong(int index)
	{
		if (playlist.Count > 0) {
			PlaySong(playlist[index]);
		}
	}

	public void PlaySong(WSong song)
	{
		// Nothing starts while music is disabled or the volume is zero.
		if (!enabled || volume <= 0f) {
			return;
		} else {
			source.Stop();
			source.clip = song.clip;
			// The final level is the song's volume times the master volume, so 0.8 times 0.5 gives
			// 0.4.
			source.volume = song.volume * volume;
			currentSong = song;
			source.Play();
			Animate();
		}
	}

	public void ChangeVolume(float v)
	{
		volume = v;
		PlayerPrefs.SetFloat("Volume", volume);
		UpdateVolume();
	}

	public void UpdateVolume()
	{
		source.volume = currentSong.volume * volume;
		// A zero volume clears play, so Update stops starting new songs until the volume rises
		// again.
		play = volume > 0f;
	}

	public void Stop()
	{
		enabled = false;
		source.Stop();
	}

	public void Restart()
	{
		if (volume > 0f) {
			enabled = true;
			PlayRandom();
		}
	}

	/// <summary>
	/// Fades linearly from the source's current volume to zero over `over` unscaled seconds, so
	/// with over 3 the level is halved after 1.5 s. Stop then disables the music until Restart.
	/// </summary>
	public IEnumerator FadeOut(float over = 3f)
	{
		float startVolume = source.volume;
		float remaining = 1f;
		while (remaining > 0f) {
			source.volume = Mathf.Lerp(0f, startVolume, remaining);
			yield return null;
			remaining -= Time.unscaledDeltaTime / over;
		}
		Stop();
	}
}
