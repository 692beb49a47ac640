using UnityEngine;
using UnityEngine.SceneManagement;

namespace Misc
{
	public class Preload : MonoBehaviour
	{
		private void Awake()
		{
			// If no scene is loaded : Force Start scene load
			if (SceneManager.sceneCount == 1)
			{
				SceneManager.LoadScene(1);
			}
		}
	}
}
