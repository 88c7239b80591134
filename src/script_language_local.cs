/*
 * A MonoBehaviour whose Start and Update bodies are empty, so it runs no code of its own.
 */
using UnityEngine;

public class script_language_local : MonoBehaviour
{
	void Start()
	{
	
	}
	
	void Update()
	{
	
	}
}
