// Stand-in for UnityEngine (Unity engine): camera, canvas and canvas group.
// The camera converts points as an orthographic camera at its transform; nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float? fixedAspect;

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }

        // Screen size, or 1920x1080 while the screen has no size; the target texture's size when there is one.
        float TargetWidth => targetTexture != null ? targetTexture.width : Screen.width > 0 && Screen.height > 0 ? Screen.width : 1920;
        float TargetHeight => targetTexture != null ? targetTexture.height : Screen.width > 0 && Screen.height > 0 ? Screen.height : 1080;
        public float aspect
        {
            get => fixedAspect ?? (rect.width * TargetWidth) / (rect.height * TargetHeight);
            set => fixedAspect = value;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = orthographicSize, halfWidth = halfHeight * aspect;
            return new Vector3(local.x / (2f * halfWidth) + 0.5f, local.y / (2f * halfHeight) + 0.5f, local.z);
        }
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public class Canvas : Behaviour
    {
        int layerId;
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public string sortingLayerName { get => SortingLayer.IDToName(layerId); set => layerId = SortingLayer.NameToID(value); }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
