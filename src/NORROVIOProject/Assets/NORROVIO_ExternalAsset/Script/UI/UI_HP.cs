/*
 * Drives the HP gauge animation from the player's HP state as a small state machine stepped by
 * Update. Setup waits until AllManager reports the new scene is set up and a PlayerManager exists,
 * then plays "HP_G", "HP_Y" or "HP_R". Check plays a transition clip named like "HP_GtoR" when the
 * state changes. Transition waits until that clip is no longer current, then accepts the new state
 * and returns to check.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using NORROVIO_UI;

namespace NORROVIO_UI
{
	public class UI_HP : MonoBehaviour
	{
		/// <summary>
		/// The member names are joined into Animator state names, so renaming one needs a matching
		/// renamed state in the Animator.
		/// </summary>
		public enum State
		{
			G,
			Y,
			R,
		}

		public PlayerManager playerManager { get; private set; }

		public float HP_Y_StartRate;
		public float HP_R_StartRate;
		System.Action _actionCurrent;
		State _stateCurrent;
		State _stateNext;
		string _nameAnimationCurrent;
		public Animator animatorHP;
		private HandlerStateFunc _handlerStatFunc;

		void Awake()
		{
			animatorHP = GetComponent<Animator> ();
			_actionCurrent = _ExecAction_Setup;
		}

		void _ExecAction_Setup()
		{
			var managerAll = Finder.GetManager<AllManager> ();
			if (managerAll == null)
				return;
			if (!managerAll.GetEndNewSceneSetup ())
				return;

			this.playerManager = Finder.GetManager<PlayerManager> ();
			if (this.playerManager == null)
				return;

			this._stateCurrent = this._GetStateNow ();
			this._stateNext = _stateCurrent;
			animatorHP.Play ("HP_" + _stateCurrent);
			this._actionCurrent = _ExecAction_Check;
		}

		State _GetStateNow()
		{
			switch (this.playerManager.hpState) {
		case PlayerHP_State.Green:
			return State.G;
		case PlayerHP_State.Yellow:
			return State.Y;
		case PlayerHP_State.Red:
			return State.R;
		// Any HP state not listed shows as green.
		default:
				return State.G;
			}
		}


		void Update()
		{
			if (_actionCurrent != null) {
				_actionCurrent ();
			}
		}

		void _ExecAction_Check()
		{
			this._stateNext = this._GetStateNow ();
			if ( this._stateNext != this._stateCurrent )
			{
				this._nameAnimationCurrent = "HP_" + this._stateCurrent + "to" + this._stateNext;
				this.animatorHP.Play ( this._nameAnimationCurrent );
				this._actionCurrent = this._ExecAction_Trasition;
			}
		}

		void _ExecAction_Trasition ()
		{
			if ( !this.animatorHP.GetCurrentAnimatorStateInfo(0).IsName (this._nameAnimationCurrent) ) {
				this._stateCurrent = this._stateNext;
				_actionCurrent = _ExecAction_Check;
			}
		}
	}
}
