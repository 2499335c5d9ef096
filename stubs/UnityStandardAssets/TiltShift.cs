// Stand-in for Unity Standard Assets' image effect TiltShift
// (namespace UnityStandardAssets.ImageEffects). Nothing is drawn: the component keeps the
// settings the game writes, including IrisPositionU/IrisPositionV, which the game's own copy
// of the effect adds (the iris centre in viewport coordinates).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>
    /// Unlike the real effect, not a PostEffectsBase.
    /// </summary>
    public class TiltShift : MonoBehaviour
    {
        public enum TiltShiftMode { TiltShiftMode, IrisMode }

        public enum TiltShiftQuality { Preview, Normal, High }

        public TiltShiftMode mode = TiltShiftMode.TiltShiftMode;
        public TiltShiftQuality quality = TiltShiftQuality.Normal;

        public float blurArea = 1.0f;
        public float maxBlurSize = 5.0f;

        public float IrisPositionU = 0.5f;
        public float IrisPositionV = 0.5f;
    }
}
