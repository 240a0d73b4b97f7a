/*
 * Drives the rider's on-screen display: score, time, trick name, health, speed and energy gauges.
 * Most calls set UI text or fill amounts directly. Trick and points pop-ups go through Animator
 * triggers in WRiderHUDAnim, which drops them while the animator is inactive. Only health is
 * animated over time, by a coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class WRiderHUD : MonoBehaviour {
	public GameObject parent;

	public WRiderHUDElements elements;

	public WRiderHUDAnim anim;

	public WRiderHUDAudio sound;

	/*
		WRiderHUD
	*/
	public Text trick;

	public Image lifeBar;
	public Image lifeBG;

	public Image voltageBar;
	public Image energyBar;

	public Text speedometre;

	public Text score;
	public Text addedScore;

	public Text time;
	public Text addedTime;

	Coroutine healthUpdate;

	void Start() {
		UpdateScore(0);
	}

	/// <summary>
	/// The trigger is "Points/" plus whichever of "Out" and "In" BoolFork returns for pointsIn.
	/// Trick calls this with true only while addedScore is hidden, and Land calls it with false
	/// only while addedScore is shown.
	/// </summary>
	public void Points(bool pointsIn = true) {
		anim.Action("Points/"+WGame.BoolFork(pointsIn, "Out", "In"));
	}

	public void UpdateAddedScore(int points) {
		addedScore.text = points.ToString();
	}

	public void UpdateScore(int points) {
		score.text = points.ToString();
	}

	public void UpdateTime(float t) {
		// -1 hides the time counter, but the text is still written with one decimal, so 12.34
		// shows as "12.3".
		if(t == -1) {
			time.gameObject.SetActive(false);
		}
		time.text = t.ToString("F1");
	}

	public void UpdateAddedTime(float t) {
		addedTime.text = "+"+t.ToString("F1")+" secs";
	}

	public void AddTime(float t) {
		UpdateAddedTime(t);
		anim.Action("Time");
	}

	public void Trick(string t, bool noPoints = false) {
		trick.text = t;
		anim.Action("Trick");
		if(!noPoints && !addedScore.gameObject.activeSelf) {
			Points(true);
		}
	}

	public void Land() {
		if(addedScore.gameObject.activeSelf) {
			Points(false);
		}
	}

	public void Clear() {
		trick.text = string.Empty;
	}

	public void InitHealth(float health) {
		lifeBar.fillAmount 	= health;
		lifeBG.fillAmount	= health;
	}

	/// <summary>
	/// Only one health tween runs at a time, because the previous one is stopped first. A coroutine
	/// cannot start on an inactive HUD, so there the bar jumps straight to the value. lifeBG is not
	/// moved here.
	/// </summary>
	public void UpdateHealth(float health) {
		if(healthUpdate != null) {
			StopCoroutine(healthUpdate);
		}
		if(isActiveAndEnabled) {
			healthUpdate	= StartCoroutine(DoUpdateHealth(health));
		}
		else {
			lifeBar.fillAmount 	= health;
		}
	}

	IEnumerator DoUpdateHealth(float health) {
		// Steps 0.01 per physics step, so dropping from 1 to 0.5 takes 50 steps; MoveTowards lands
		// exactly on the target, which ends the loop.
		while(lifeBar.fillAmount != health) {
			lifeBar.fillAmount 		= Mathf.MoveTowards(lifeBar.fillAmount, health, 0.01f);
			yield return new WaitForFixedUpdate();
		}
	}

	public void Speed(float speed) {
		// Rounds to a whole number and puts each digit on its own line, so 123 becomes "1", "2"
		// and "3" stacked.
		speedometre.text = speed.ToString("#\n#\n0");
	}

	public void Energy(float voltage, float energy, float eThreshold) {
		voltageBar.fillAmount 	= voltage;
		energyBar.fillAmount 	= energy;

		Color colour	= energyBar.color;
		// Below the threshold the bar is dimmed: energy 0.3 with threshold 0.6 gives 0.5, which is
		// scaled to 0.375. At or above the threshold, alpha clamps to 1.
		float alpha 	= energy / eThreshold;
		if(alpha < 1f) {
			alpha *= 0.75f;
		}
		
		colour.a 		= Mathf.Clamp01(alpha);
		energyBar.color = colour;
	}

	public void Enable(bool enable) {
		parent.SetActive(enable);
	}
}

[System.Serializable]
public class WRiderHUDElements {
	public GameObject lifeBar;
	public GameObject scoreCounter;
	public GameObject timeCounter;
	public GameObject sveGauge;
	public GameObject trickText;

	public void Enable(bool life = true, bool time = true, bool score = true, bool sve = true, bool trick = true) {
		lifeBar.SetActive(life);
		timeCounter.SetActive(time);
		scoreCounter.SetActive(score);
		sveGauge.SetActive(sve);
		trickText.SetActive(trick);
	}
}

[System.Serializable]
public class WRiderHUDAnim {
	public Animator controller;
	public Animator mission;

	public void Action(string action) {
		if(controller.gameObject.activeInHierarchy) {
			controller.SetTrigger("Triggers/"+action);
		}
	}
	public void Action(string action, Animator which) {
		if(which.gameObject.activeInHierarchy) {
			which.SetTrigger("Triggers/"+action);
		}
	}
}

[System.Serializable]
public class WRiderHUDAudio {
	public AudioSource source;
	public WSoundEffect[] sounds;

	public void PlaySound(int sound) {
		WAudio.PlaySound(sounds[sound], source);
	}
}
