/*
 * Base class for per-scene behaviour: subclasses report their SceneType, and each scene supplies
 * its BGM clip.
 */
using UnityEngine;
using Manager.Sequence;
using UnityEngine.SceneManagement;

public abstract class SceneBehaviour : MonoBehaviour
{
	public AudioClip bgmClip;
	public abstract SceneType GetSceneType();
	public bool inGame => GetSceneType() == SceneType.InGame;
	public AudioClip BgmClip => bgmClip;
}
