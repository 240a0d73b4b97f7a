public class WAudio : UnityEngine.MonoBehaviour
{
	public WGame game;

	public UnityEngine.AudioSource self;

	public WMusic music;

	public WSoundBank universalSounds;

	[UnityEngine.HideInInspector]
	public WSong currentSong;

	[UnityEngine.HideInInspector]
	public float sfxVolume;

	public WAudio()
	{
		this.sfxVolume = 0.5f;
		return;
	}

	private void Update()
	{
		this.music.Update();
		return;
	}

	public static void PlaySound(WSoundEffect sound, UnityEngine.Vector3 position)
	{
		if ((sound != null) && (sound.clips.Length > 0)) {
			int clipIndex = WGame.RandomBut(0, sound.clips.Length, sound.currentClip);
			// With a single clip, the stored index is left as it is.
			if (sound.clips.Length > 1) {
				sound.currentClip = clipIndex;
			}
			UnityEngine.AudioSource.PlayClipAtPoint(sound.clips[clipIndex], position, sound.volume);
		}
		return;
	}

	public void PlaySound(WSoundEffect sound)
	{
		if ((sound == null) || (sound.clips.Length <= 0)) {
			return;
		} else {
			float oldVolume = this.self.volume;
			float oldPitch = this.self.pitch;
			// PlayOneShot scales by the source volume, so it is set to 1 to let sound.volume apply
			// on its own. Both volume and pitch are restored afterwards.
			this.self.volume = 1f;
			this.self.pitch = sound.pitch;
			int clipIndex = WGame.RandomBut(0, sound.clips.Length, sound.currentClip);
			if (sound.clips.Length > 1) {
				sound.currentClip = clipIndex;
			}
			this.self.PlayOneShot(sound.clips[clipIndex], sound.volume);
			this.self.volume = oldVolume;
			this.self.pitch = oldPitch;
			return;
		}
	}

	public static void PlaySound(WSoundEffect sound, UnityEngine.AudioSource source = null)
	{
		if ((source == null) || ((sound == null) || (sound.clips.Length <= 0))) {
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
			return;
		}
	}

	public static void PlayInterruptible(WSoundEffect sound, UnityEngine.AudioSource source = null)
	{
		if (source == null) {
			return;
		} else {
			if (sound.clips.Length <= 0) {
				return;
			} else {
				// Stopping first means each call cuts off the previous clip instead of layering
				// it.
				source.Stop();
				int clipIndex = WGame.RandomBut(0, sound.clips.Length, sound.currentClip);
				if (sound.clips.Length > 1) {
					sound.currentClip = clipIndex;
				}
				source.clip = sound.clips[clipIndex];
				source.volume = sound.volume;
				source.pitch = sound.pitch;
				source.Play();
				return;
			}
		}
	}

	public void ChangeMusicVolume(float v)
	{
		this.music.ChangeVolume(v);
		return;
	}
}

[System.Serializable]
public class WMusic
{
	public bool enabled;

	public bool play;

	public UnityEngine.AudioSource source;

	public System.Collections.Generic.List<WSong> playlist;

	[UnityEngine.RangeAttribute(0f, 1f)]
	public float volume;

	public UnityEngine.Animator titleAnim;

	public UnityEngine.UI.Text title;

	public UnityEngine.UI.Text artist;

	public WMultiInput skipTrack;

	public WMultiInput volumeUp;

	public WMultiInput volumeDown;

	public UnityEngine.UI.Slider volumeSlider;

	private float skipTrackHeldLength;

	private WSong currentSong;

	private WNetriumMainMenu menu;

	public WMusic()
	{
		this.enabled = true;
		this.play = true;
		this.volume = 1f;
		return;
	}

	public void Update()
	{
		if (this.enabled) {
			// Tracks advance by themselves: whenever the source stops, another random song starts.
			if (this.play && !this.source.isPlaying) {
				this.PlayRandom();
			}
			// Holding skip turns the volume inputs into 0.1 steps, clamped to 0..1.
			if (this.skipTrack.IsDown()) {
				// Held time is capped at 1 because it is only compared with 0.25. Unscaled time
				// keeps this working while the game is paused.
				this.skipTrackHeldLength = UnityEngine.Mathf.Clamp01((this.skipTrackHeldLength + UnityEngine.Time.unscaledDeltaTime));
				this.volumeUp.Update();
				this.volumeDown.Update();
				float change = 0f;
				if (this.volumeUp.WasPressed()) {
					change = (change + 0.1f);
				}
				if (this.volumeDown.WasPressed()) {
					change = (change - 0.1f);
				}
				this.ChangeVolume(UnityEngine.Mathf.Clamp01((this.volume + change)));
				if (change != 0f) {
					this.UpdateSlider();
				}
				if (this.menu) {
					this.UpdateOptionsSlider();
				}
			}
			if (this.skipTrack.WasReleased()) {
				// Only a release within 0.25 s counts as a skip, so a hold used to change volume
				// does not change the track.
				if (this.play && this.skipTrackHeldLength < 0.25f) {
					this.PlayRandom();
				}
				this.skipTrackHeldLength = 0f;
			}
		}
		return;
	}

	public void UpdateSlider()
	{
		this.volumeSlider.value = this.volume;
		this.titleAnim.SetTrigger("Slider");
		return;
	}

	public void GetOptionsSlider()
	{
		this.menu = UnityEngine.Object.FindObjectOfType<WNetriumMainMenu>();
		return;
	}

	public void UpdateOptionsSlider()
	{
		if ((this.menu.settings != null) && (this.menu.settings.volume != null)) {
			this.menu.settings.volume.value = this.volume;
		}
		return;
	}

	public void Animate()
	{
		this.title.text = this.currentSong.title;
		this.artist.text = this.currentSong.artist;
		this.titleAnim.SetTrigger("Animate");
		return;
	}

	public void PlayRandom()
	{
		this.PlaySong(WGame.RandomBut(0, this.playlist.Count, this.playlist.IndexOf(this.currentSong)));
		return;
	}

	public void PlaySong(int s)
	{
		if (this.playlist.Count > 0) {
			this.PlaySong(this.playlist[s]);
		}
		return;
	}

	public void PlaySong(WSong song)
	{
		// Nothing starts while music is disabled or muted, and currentSong then stays as before.
		if (!this.enabled || (this.volume <= 0f)) {
			return;
		} else {
			this.source.Stop();
			this.source.clip = song.clip;
			this.source.volume = (song.volume * this.volume);
			this.currentSong = song;
			this.source.Play();
			this.Animate();
			return;
		}
	}

	public void ChangeVolume(float v)
	{
		this.volume = v;
		UnityEngine.PlayerPrefs.SetFloat("Volume", this.volume);
		this.UpdateVolume();
		return;
	}

	public void UpdateVolume()
	{
		this.source.volume = (this.currentSong.volume * this.volume);
		// A volume of zero stops the automatic restart in Update. Raising it above zero restarts
		// play on the next Update once the source is idle.
		this.play = this.volume > 0f;
		return;
	}

	public void Stop()
	{
		// Disabling keeps Update from restarting playback until Restart is called.
		this.enabled = false;
		this.source.Stop();
		return;
	}

	public void Restart()
	{
		if (this.volume > 0f) {
			this.enabled = true;
			this.PlayRandom();
		}
		return;
	}

	public System.Collections.IEnumerator FadeOut(float over = 3f)
	{
		float startVolume = this.source.volume;
		float remaining = 1f;
		while (remaining > 0f) {
			this.source.volume = UnityEngine.Mathf.Lerp(0f, startVolume, remaining);
			yield return null;
			remaining -= UnityEngine.Time.unscaledDeltaTime / over;
		}
		// Stop disables the music, so Update does not start another track after the fade.
		this.Stop();
	}
}
