public class PreStart : UnityEngine.MonoBehaviour
{
	public PreStart()
	{
		return;
	}

	private void Awake()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene("start");
		return;
	}
}
