/*
 * On Awake, immediately loads the scene named "start" in place of the current one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PreStart : MonoBehaviour
{
	private void Awake()
	{
		SceneManager.LoadScene("start");
	}
}
