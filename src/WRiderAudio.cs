/*
 * Plays the rider's sound effects and loops through a fixed set of AudioSources, picking each
 * sound by an integer id together with the current surface material. Play and Loop look sounds up
 * through Get and GetLoop from the WSoundLibrary base, and they fall back to the body source when
 * none is given. Pause and UpdateSource enable or disable sources by the shared pause flag.
 * RiderAudioVoice adds chance-based voice lines.
 */
using UnityEngine;
using Rewired;

public class WRiderAudio : WSoundLibrary {

	public RiderAudioSources sources;

	public RiderAudioVoice voice;

	/*
		WRiderAudio
	*/
	public readonly int s_ride 		= 1;

	public readonly int s_dash 		= 2;
	public readonly int s_jump 		= 3;
	public readonly int s_land 		= 4;

	public readonly int s_spin 		= 5;

	public readonly int s_bonk 		= 6;
	public readonly int s_thud 		= 7;

	/// <summary>
	/// s_step has no initializer, so it is 0, as are l_grind and m_concrete; the s_, l_ and m_
	/// groups are separate id ranges, each starting at 0.
	/// </summary>
	public readonly int s_step;
	public readonly int s_whoosh1	= 8;
	public readonly int s_whoosh2	= 9;

	public readonly int l_wallride	= 1;
	public readonly int l_brake 	= 2;
	public readonly int l_stairs	= 3;
	public readonly int l_grind;

	public readonly int m_concrete;
	public readonly int m_metal 	= 1;
	public readonly int m_dirt 		= 2;
	public readonly int m_water 	= 3;
	/// <summary>
	/// material is passed into every lookup, so a Grind(wp, ...) call that changes it also changes
	/// which variant later Play and Loop calls get.
	/// </summary>
	public int material 			= 0;

	public bool pause;


	public void Pause(bool paused) {
		pause = paused;
		sources.body.enabled 	= !pause;
		sources.body2.enabled 	= !pause;
		sources.footL.enabled 	= !pause;
		sources.footR.enabled 	= !pause;
		sources.can.enabled 	= !pause;
	}

	public void Grind(GrindableWaypoint wp, int footing, bool force = false) {
		material 	= (int)wp.material;
		Grind(footing, force);
	}
	public void Grind2(GrindableWaypoint wp, int footing, bool force = false) {
		material 	= (int)wp.material;
		Grind(footing, force, true);
	}
	/// <summary>
	/// footing selects the feet: a negative value loops the grind on the left foot, a positive one
	/// on the right, and 0 on both. A foot that is already playing is left alone unless force is
	/// set. change is passed on as noIntro.
	/// </summary>
	public void Grind(int footing, bool force = false, bool change = false) {
		if(footing <= 0 && (!sources.footL.isPlaying || force)) {
			Loop(l_grind, sources.footL, change);
		}
		if(footing >= 0 && (!sources.footR.isPlaying || force)) {
			Loop(l_grind, sources.footR, change);
		}
	}

	public void Play(int id, AudioSource source = null) {
		Play(Get(id, material), source);
	}
	/// <summary>
	/// The source's volume and pitch are set for the shot and restored right after. With oneShot
	/// false the clip goes through the source's PlayOneShot; with oneShot true it plays as a
	/// separate clip at the source's position, which Loop uses for intros.
	/// </summary>
	public void Play(WSoundEffect sound, AudioSource source = null, bool oneShot = false) {
		if(sound != null && sound.clips.Length > 0) {
			if(source == null) {
				source = sources.body;
			}

			float oldVolume = source.volume;
			float oldPitch = source.pitch;

			source.volume = 1;
			source.pitch = sound.pitch;
			
			if(!oneShot) {
				source.PlayOneShot(sound.clips[Random.Range(0, sound.clips.Length)], sound.volume);
			}
			else {
				AudioSource.PlayClipAtPoint(sound.clips[Random.Range(0, sound.clips.Length)], source.transform.position, sound.volume);
			}

			source.volume = oldVolume;
			source.pitch = oldPitch;
		}
	}
	
	public void Loop(int id, AudioSource source = null, bool noIntro = false) {
		Loop(GetLoop(id, material), source, noIntro);
	}
	public void Loop(WLoopable sound, AudioSource source = null, bool noIntro = false) {
		if(sound != null && sound.loop.clips.Length > 0) {
			if(source == null) {
				source = sources.body;
			}

			// With noIntro set, the intro is skipped and the source keeps its current volume and
			// pitch, so a loop swapped mid-grind carries on at its level.
			if(!noIntro) {
				Play(sound.intro, source, true);
			}

			source.clip = sound.loop.clips[Random.Range(0, sound.loop.clips.Length)];
			if(!noIntro) {
				source.volume = sound.loop.volume;
			}
			if(!noIntro) {
				source.pitch = sound.loop.pitch;
			}
			source.loop = true;
			source.Play();
		}
	}

	public void Stop(AudioSource source = null) {
		if(source == null) {
			source = sources.body;
		}
		if(source != null && source.isPlaying) {
			source.Stop();
		}
	}

	/// <summary>
	/// delta is the Lerp fraction. A delta of 1 sets volume and pitch at once, while 0.1 moves them
	/// a tenth of the way per call, so volume 0 heading for 1 becomes 0.1.
	/// </summary>
	public void UpdateSource(AudioSource source, float volume, float pitch = 1f, float delta = 1f) {
		source.enabled 	= !pause;
		source.volume 	= Mathf.Lerp(source.volume, volume, delta);
		source.pitch 	= Mathf.Lerp(source.pitch, pitch, delta);
	}
	public void UpdateSource(AudioSource source, WLoopable sound, float volume, float pitch = 1f, float delta = 1f) {
		source.enabled 	= !pause;
		source.clip 	= sound.loop.clips[Random.Range(0, sound.loop.clips.Length)];
		source.volume 	= Mathf.Lerp(source.volume, volume, delta);
		source.pitch 	= Mathf.Lerp(source.pitch, pitch, delta);
	}


}

[System.Serializable]
public class RiderAudioSources {
	public AudioSource body;
	public AudioSource body2;
	public AudioSource footL;
	public AudioSource footR;
	public AudioSource can;
}

[System.Serializable]
public class RiderAudioVoice {
	public AudioSource source;

	public RiderAudioVoiceClip jump;
	public RiderAudioVoiceClip trick;
	public RiderAudioVoiceClip damage;
	public RiderAudioVoiceClip bigAir;
	public RiderAudioVoiceClip bigCombo;
	public RiderAudioVoiceClip tag;
	public RiderAudioVoiceClip evade;
	public RiderAudioVoiceClip caught;
	public RiderAudioVoiceClip spotted;

	public void Voice(RiderAudioVoiceClip clip) {
		// A probability of 0 never plays, and 0.5 plays on roughly half the calls.
		if (Random.Range(0f, 1f) < clip.probability) {
			WAudio.PlayInterruptible(clip.clip, source);
		}
	}
}

[System.Serializable]
public class RiderAudioVoiceClip {
	public WSoundEffect clip;
	[Range(0f, 1f)]
	public float probability = 1f;
}
