using UnityEngine;
using UnityEngine.SceneManagement;

namespace Misc
{
	public class Preload : MonoBehaviour
	{
		private void Awake()
		{
			// Keeps the managers under this object across scene loads.
			DontDestroyOnLoad(gameObject);

			// If no scene is loaded : Force Start scene load
			if (SceneManager.sceneCount == 1)
			{
				SceneManager.LoadScene(1);
			}
		}
	}
}
