/*
 * Camera post-process that applies a grid effect through a shader material with a timed fade.
 * FadeOut and FadeIn set a start value, an end value and a duration; Update eases current between
 * them each frame and passes values derived from it to a copy of the material. OnRenderImage draws
 * the camera image through that material only while current is above 1. All fade state lives in
 * the serializable Data object, and ExecuteInEditMode makes this run in the editor too.
 */
using UnityEngine;
namespace NORROVIO.Camera.PostProcess
{
    /// <summary>
    /// 画面グリッド化
    /// </summary>
    [ExecuteInEditMode]
    public class Glid : MonoBehaviour
    {
        //■変数
        public Data data = new Data();

        //■変数
        private UnityEngine.Material _mat;
        public  UnityEngine.Material mat;
        public  Setting setting;
        /// <summary>
        /// These properties read and write data's fields, so the fade state is stored in the
        /// serialized Data object rather than on this class.
        /// </summary>
        private float _timer     { get { return data._timer;   } set { data._timer   = value; } }
        private float _from      { get { return data._from;    } set { data._from    = value; } }
        private float _to        { get { return data._to;      } set { data._to      = value; } }
        private float _time      { get { return data._time;    } set { data._time    = value; } }
        private float current    { get { return data.current;  } set { data.current  = value; } }
        /// <summary>
        /// シェーダーで計算するかどうか
        /// </summary>
        public bool _useMaterial { get; private set; }
        /// <summary>フェードの実行チェック</summary>
        public bool exection { get { return !(_time == 0f); } }
        public System.Action _action;


        //■メソッド
        void Awake()
        {
            //マテリアルスワップ
            if(mat != null) {
                // Material.Instantiate makes a copy, so the SetFloat calls below change only this
                // component's material and not the assigned asset.
                _mat = Material.Instantiate(mat);
            }
        }
        //__ Public ____________________________________________________
        /// <summary>フェードアウト</summary>
        public void FadeOut()
        {
            _from = 1f;
            // With the default div of 16 the fade runs from 1 to 552 / 16 = 34.5 over setting.time
            // seconds; a larger div gives a smaller end value.
            _to = 552f / setting.div;
            _timer = 0f;
            _time = setting.time;
        }
        /// <summary>フェードイン</summary>
        public void FadeIn()
        {
            // The reverse of FadeOut, e.g. from 34.5 back to 1 with div 16; calling either one
            // mid-fade restarts from its fixed start value, not from current.
            _from = 552f / setting.div;
            _to = 1f;
            _timer = 0f;
            _time = setting.time;
        }
        /// <summary>更新</summary>
        void Update()
        {
            _CalcFade();
            _UpdateMaterial();
        }
        /// <summary>時間整形</summary>
        void _CalcFade()
        {
            // exection is false when _time is 0, which holds both before any fade and after one
            // ends, so current keeps its last value.
            if(exection == false) {
                return;
            }
            _timer += Time.deltaTime;

            var t = 1f;
            // On the last frame t is held at 1 and _time is cleared, so current lands exactly on
            // _to and the fade stops.
            if(_timer >= _time) {
                //終了
                _time = 0f;
                t = 1f;
            } else {
                // E.g. with _time 2 and _timer 0.5, t is 0.25, and a fade-out from 1 to 34.5 gives
                // current = 1 + 33.5 × 0.25 = 9.375.
                t = _timer / _time;
            }
            current = Mathf.Lerp(_from, _to, t);
        }
        /// <summary>リセット</summary>
        public void Reset()
        {
            // Only the timer and current are reset; _time stays, so a fade in progress restarts
            // its timing from _from on the next Update. Unity also calls a method named Reset when
            // the component is reset in the editor.
            _timer = 0f;
            current = 1f;
        }
        /// <summary>素材更新</summary>
        void _UpdateMaterial()
        {
            // At current 1 or below the effect is off and the material is left untouched;
            // OnRenderImage reads this flag in the same frame.
            _useMaterial = current > 1f;
            if (!_useMaterial) {
                return;
            }

            //計算する
            var x = 1064f / current;
            // Both values shrink as current grows: at current 34.5, x = 1064 / 34.5 ≈ 30.8 and y =
            // 552 / 34.5 = 16, while at current 1 they would be 1064 and 552.
            var y = 552f / current;

            _mat.SetFloat("_Glid_X", x);
            _mat.SetFloat("_Glid_Y", y);
        }
        /// <summary>レンダリング</summary>
        void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            Graphics.Blit(src, dest);

            // Without the effect the source frame reaches dest unchanged; otherwise it is drawn
            // through _mat.
            if(!_useMaterial) {
                Graphics.Blit(src, dest);
                return;
            }
            Graphics.Blit(src, dest, _mat);
        }

        //__ classes ________________________________________________
        [System.Serializable]
        public class Setting
        {
            /// <summary>
            /// time is the fade length in seconds; div divides 552 to give the far end value of a
            /// fade.
            /// </summary>
            public float time = 2f;
            public float div = 16f;
        }
        [System.Serializable]
        public class Data
        {
            public float _timer;
            public float _from;
            public float _to;
            public float _time;

            /// <summary>
            /// current starts at 1, so a fresh component renders without the material until a fade
            /// moves it above 1.
            /// </summary>
            public float current = 1f;
        }

    }
}
