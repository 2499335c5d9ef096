/*
 * Lets script code hold named buttons down and steer the movement axis in place of real input.
 * Awake builds one state record per fixed button name, and BindButton and ReleaseBindButton switch
 * that record on and off. Each LateUpdate turns the switch into held and pressed-this-frame flags.
 * TryGetButton and TryGetButtonDown return those flags and report whether the button is bound, so
 * callers can fall back to real input when it is not. GetAxisRaw swaps the Horizontal and Vertical
 * axes for the sign of `axis` while `bindAxis` is set.
 */
using NORROVIO.BehaviourTree;
using System.Collections.Generic;
using UnityEngine;

namespace InputSystem
{
    public class InputBind : MonoBehaviour
    {
        /// <summary>
        /// State for one button: `button` stays true while it is bound, and `buttonDown` is true
        /// only on the first LateUpdate after binding.
        /// </summary>
        [System.Serializable]
        public class ButtonData
        {
            public string name;
            public bool isBind;
            public bool buttonDown;
            public bool button;
        }

        public bool bindAxis { get; set; } = false;
        public Vector2 axis { get; set; } = Vector2.zero;

        /// <summary>
        /// The dictionary and the array hold the same ButtonData objects, so a change made through
        /// one shows in the other.
        /// </summary>
        public Dictionary<string, ButtonData> _dictButonData;
        public ButtonData[] __arrayData;

        private void Awake()
        {
            _dictButonData = new Dictionary<string, ButtonData>();
            // `arrayButtonName` is a field initializer, so it is already filled when Awake runs.
            __arrayData = new ButtonData[arrayButtonName.Length];

            for (int i = 0; i < arrayButtonName.Length; i++)
            {
                var name = arrayButtonName[i];
                var data = new ButtonData();
                data.name = name;
                _dictButonData[name] = data;
                __arrayData[i] = data;
            }
        }

        /// <summary>
        /// ボタンの上書きを始める
        /// </summary>
        /// <param name="inLabel"></param>
        public void BindButton(string inLabel)
        {
            // Only names in `arrayButtonName` exist as keys; any other label makes the dictionary
            // indexer throw, and so does calling before Awake.
            _dictButonData[inLabel].isBind = true;
        }

        /// <summary>
        /// ボタンの上書きを終了する
        /// </summary>
        /// <param name="inLabel"></param>
        public void ReleaseBindButton(string inLabel)
        {
            _dictButonData[inLabel].isBind = false;
        }

        private void LateUpdate()
        {
            if (_dictButonData == null)
            {
                return;
            }

            // This runs after every Update, so the flags it sets are the ones Update code reads on
            // the next frame.
            foreach (var dict in _dictButonData.Values)
            {
                if (dict.isBind)
                {
                    // Example: binding in frame N sets buttonDown=true and button=true here; in
                    // frame N+1 buttonDown becomes false because button is already true.
                    dict.buttonDown = !dict.button;
                    dict.button = true;
                }
                else
                {
                    // Releasing clears both flags in the same pass; no released-this-frame flag
                    // exists.
                    dict.buttonDown = false;
                    dict.button = false;
                }
            }
        }
        
        /// <summary>
        /// 特定のボタンを上書きしていれば true
        /// </summary>
        public bool IsBindButton(string inLabel)
        {
            return _dictButonData[inLabel].isBind;
        }

        /// <summary>
        /// 特定のボタンが上書きされていればデータを渡し、上書きされていれば true
        /// </summary>
        public bool TryGetButtonDown(string inLabel, out bool button)
        {
            // The out value is filled even when the button is unbound, so callers should use it
            // only when the return value is true.
            button = _dictButonData[inLabel].buttonDown;
            return _dictButonData[inLabel].isBind;
        }

        /// <summary>
        /// 特定のボタンが上書きされていればデータを渡し、上書きされていれば true
        /// </summary>
        public bool TryGetButton(string inLabel, out bool button)
        {
            button = _dictButonData[inLabel].button;
            return _dictButonData[inLabel].isBind;
        }

        /// <summary>
        /// 軸が上書きされている場合は上書きした値を、それ以外は入力の値を返す
        /// </summary>
        public float GetAxisRaw(string inLabel)
        {
            // Only Horizontal and Vertical are replaced; any other label reads real input even
            // while `bindAxis` is set.
            if(bindAxis)
            {
                switch(inLabel)
                {
                    // Normalizing keeps the signs, so only direction matters: axis (0.2, -0.9)
                    // gives 1 and -1. A vector too small to normalize comes out as zero and gives
                    // 0.
                    case "Horizontal":return _ChangeRaw(axis.normalized.x);
                    case "Vertical": return _ChangeRaw(axis.normalized.y);
                }
            }
            return Input.GetAxisRaw(inLabel);
        }

        /// <summary>
        /// Turns any float into -1, 0 or 1 according to its sign.
        /// </summary>
        private float _ChangeRaw(float value)
        {
            if (value < 0)
            {
                return -1;
            }

            if (value > 0)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// These are the only buttons that can be bound; the list fixes the dictionary keys and the
        /// array order.
        /// </summary>
        private readonly string[] arrayButtonName = new string[]
        {
            "Jump","Attack","Shoot","Pause","Up","Down","Right","Left"
        };
    }
}
