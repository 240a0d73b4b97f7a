public class IfPlatform : UnityEngine.MonoBehaviour
{
	public UnityEngine.RuntimePlatform[] platforms;

	public IfPlatform()
	{
		return;
	}

	private void Start()
	{
		bool matches = false;
		int i = 0;
		// An empty platform list always deactivates the object.
		while (i < this.platforms.Length) {
			if (UnityEngine.Application.platform == this.platforms[i]) {
				matches = true;
				break;
			} else {
				i = (i + 1);
			}
		}
		this.gameObject.SetActive(matches);
		return;
	}
}
