/*
 * Plays "spawn" from its start on each enable when the flag is set.
 */
using UnityEngine;

public class PriestEdge : MonoBehaviour
{

	public bool playSpawnAnimation { get; set; } = false;
	void OnEnable()
	{
		if (playSpawnAnimation)
		{
			GetComponent<Animator>().Play("spawn", 0, 0.0f);
		}
	}
}
