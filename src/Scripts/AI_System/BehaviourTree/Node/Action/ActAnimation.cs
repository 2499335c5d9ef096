/*
 * Drives an Animator found by label: on its first tick after SetReady it fires a trigger, plays a
 * state or sets a bool, and can stop movement and change playback speed. With isWaitEndAnimation
 * off it succeeds at once; otherwise it returns Running until layer 0 has finished its current
 * state, then can fire a resume animation. OnSetReady arms _isFirst, OnStart fetches MoveAction
 * from objectMaster, and OnUpdate clears _isFirst after every tick.
 */
using System;
using UniRx;
using UnityEngine;
using NORROVIO;

namespace NORROVIO.BehaviourTree {

    public class ActAnimation : Action
    {
        public Data data;

        //-------------------------------------------------------------------------------------------
        private Animator _animatorTarget = null;
        private MoveAction _moveAction = null;

        [Serializable]
        public struct Data
        {
            public TypeAnim typeAnim;
            public string label;
            public bool isWaitEndAnimation;
            public string nameAnimation;
            public bool isBoolArg;
            public bool isMoveStop;
            public string nameResume;
            public bool useSpeed;
            public string animSpeedLabel;
        }

        //-------------------------------------------------------------------------------------------
        public enum TypeAnim
        {
            Trigger,
            Name,
            Bool
        }

        //-------------------------------------------------------------------------------------------
        private DamagedAnimation _damageAnimation = null;
        /// <summary>
        /// True only between SetReady and the first OnUpdate; it gates the one-time animation calls
        /// and pushes the end-of-animation check back one tick.
        /// </summary>
        private bool _isFirst = false;

        //-------------------------------------------------------------------------------------------
        protected override void OnSetReady()
        {
            // Looked up here only to find the DamagedAnimation component; OnUpdate fetches the
            // Animator again.
            _animatorTarget = paramsControler.GetObject<Animator>(data.label);

            if (_animatorTarget != null)
            {
                _damageAnimation = _animatorTarget.GetComponent<DamagedAnimation>();
            }

            _isFirst = true;
        }

        //-------------------------------------------------------------------------------------------
        protected override void OnStart()
        {
            base.OnStart();

            _moveAction = objectMaster.GetComponent<MoveAction>();
        }

        //-------------------------------------------------------------------------------------------
        protected override TypeStatus OnUpdate()
        {
            if (_isFirst)
            {
                // Re-fetched on the first tick, so the Animator in use is whatever the label holds
                // then, while _damageAnimation still comes from the Animator found in OnSetReady.
                _animatorTarget = paramsControler.GetObject<Animator>(data.label);
                if (_damageAnimation != null)
                {
                    _damageAnimation.PlayAnim(false);
                }
                

                // The label must resolve to an Animator; each case calls it directly with no null
                // check.
                switch (data.typeAnim)
                {
                    case TypeAnim.Trigger:
                        _animatorTarget.SetTrigger(data.nameAnimation);
                        break;
                    case TypeAnim.Name:
                        _animatorTarget.Play(data.nameAnimation);
                        break;
                    case TypeAnim.Bool:
                        _animatorTarget.SetBool(data.nameAnimation, data.isBoolArg);
                        break;
                }

                // Move(0) is sent only once, on the first tick, and only if objectMaster has a
                // MoveAction.
                if (data.isMoveStop)
                {
                    if (_moveAction != null)
                    {
                        _moveAction.Move(0);
                    }
                }

                // アニメースビードの変更
                if (data.useSpeed)
                {
                    // Speed changes only when useSpeed is set and animSpeedLabel is non-empty, and
                    // nothing here sets it back afterwards.
                    if (!string.IsNullOrEmpty(data.animSpeedLabel))
                    {
                        var spd = paramsControler.GetObject<float>(data.animSpeedLabel);
                        _animatorTarget.speed = spd;
                    }
                }
            }

            var status = TypeStatus.Running;

            // Without waiting the node succeeds on the same tick it started the animation.
            if (!data.isWaitEndAnimation)
            {
                status = TypeStatus.Success;
            }
            else
            {
                // 初回だったり、終わらなかったり
                if (!_isFirst && data.isWaitEndAnimation)
                {
                    // The first tick never reaches this check, so a waiting node returns Running
                    // at least once. Example: normalizedTime 0.6 gives Running; 1.0 or more with
                    // no transition on layer 0 gives Success.
                    if (!_animatorTarget.IsInTransition(0) && _animatorTarget.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
                    {
                        status = TypeStatus.Success;

                        // Resume handles only Trigger and Name; a Bool node ignores nameResume.
                        if (!string.IsNullOrEmpty(data.nameResume))
                        {
                            switch (data.typeAnim)
                            {
                                case TypeAnim.Trigger:
                                    _animatorTarget.SetTrigger(data.nameResume);
                                    break;
                                case TypeAnim.Name:
                                    _animatorTarget.Play(data.nameResume);
                                    break;
                            }
                        }
                    }
                }
            }

            _isFirst = false;
            return status;
        }

        //-------------------------------------------------------------------------------------------
        public override string GetDispText()
        {
            return base.GetDispText() + "root\n";
        }
    }
}
