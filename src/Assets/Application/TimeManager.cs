/*
 * Toggles game pause on the Pause button by setting Time.timeScale to 0 and opening the
 * configuration UI. A setup coroutine started in Awake waits until the input, sequence and UI
 * managers exist and the input and UI managers have finished their scene setup; until setupOk is
 * set, Update ignores input.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class TimeManager : ManagerBase
{
	public struct TempRigidbody
	{
		public string name;
		public bool isKinematic;
		public Vector2 velocity;
		public Rigidbody2D item;
	};

	public struct TempBehaviour
	{
		public string name;
		public bool enabled;
		public UnityEngine.Behaviour item;
	}

	InputManager inputManager { get; set; }
	UIManager uiManager { get; set; }
	SequenceManager sequenceManager { get; set; }

	public bool setupOk;
	public bool isPause { get; private set; }
	public bool isAllPause;

	void Awake()
	{
		StartCoroutine(_ExecCoroutine_Setup());
	}

	/// <summary>
	/// Stops scaled time, so logic based on Time.deltaTime and WaitForSeconds halts until UnPause
	/// succeeds.
	/// </summary>
	public void Pause()
	{
		isPause = true;

		uiManager.UIConfiguration.Exection();
		Time.timeScale = 0f;
	}

	/// <summary>
	/// Resumes only when the configuration UI reports that it has closed; otherwise time stays
	/// stopped.
	/// </summary>
	public void UnPause()
	{
		if(uiManager.UIConfiguration.EndExection())
		{
			isPause = false;
			isAllPause = false;
			Time.timeScale = 1f;
		}
	}

    public void Update()
    {
        if (!setupOk) return;
        if (inputManager.GetButtonDown(InputValue.Pause))
        {
            // Pause is ignored once death is settled or outside the game state, and it toggles
            // only in game or gallery scenes.
            if (sequenceManager.definiteDead || !sequenceManager.isStateGame)
            {
                return;
            }

            if (sequenceManager.isGameScene || sequenceManager.isGallery)
            {
                isAllPause = !isAllPause;
                if (isAllPause)
                {
                    Pause();
                }
                else
                {
                    UnPause();
                }
            }
        }
    }


    IEnumerator _ExecCoroutine_Setup()
	{
		while ((inputManager = Finder.GetManager<InputManager>()) == null)
		{
			yield return null;
		}
		while ((sequenceManager = Finder.GetManager<SequenceManager>()) == null)
		{
			yield return null;
		}

		while ((uiManager = Finder.GetManager<UIManager>()) == null)
		{
			yield return null;
		}

		while (!inputManager.GetEndNewSceneSetup())
		{
			yield return null;
		}

		while (!uiManager.GetEndNewSceneSetup())
		{
			yield return null;
		}

		setupOk = true;
	}

	public override bool GetEndNewSceneSetup()
	{
		return setupOk;
	}
}
