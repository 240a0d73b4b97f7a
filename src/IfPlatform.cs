/*
 * At Start, keeps its GameObject active only when the running platform is listed; an empty array
 * turns it off.
 */
using UnityEngine;

public class IfPlatform : MonoBehaviour
{
	public RuntimePlatform[] platforms;

	private void Start()
	{
		bool matches = false;
		int i = 0;
		while (i < platforms.Length) {
			if (Application.platform == platforms[i]) {
				matches = true;
				break;
			} else {
				i++;
			}
		}
		gameObject.SetActive(matches);
	}
}
