/*
 * Keeps its object across scene loads and opens scene 1 at start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Loader : MonoBehaviour
{
	void Start()
	{
		DontDestroyOnLoad(gameObject);

		Application.LoadLevel(1);
	}
}
