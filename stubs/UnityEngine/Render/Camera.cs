// Stand-in for UnityEngine (Unity engine): camera, canvas and canvas group.
// The camera converts points as an orthographic camera at its transform; nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float? fixedAspect;

        // The first enabled camera on an active GameObject tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    var camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled) return camera;
                }
                return null;
            }
        }

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }

        // Screen size, or 1920x1080 while the screen has no size; the target texture's size when there is one.
        float TargetWidth => targetTexture != null ? targetTexture.width : Screen.width > 0 && Screen.height > 0 ? Screen.width : 1920;
        float TargetHeight => targetTexture != null ? targetTexture.height : Screen.width > 0 && Screen.height > 0 ? Screen.height : 1080;

        public int pixelWidth => (int)(rect.width * TargetWidth);
        public int pixelHeight => (int)(rect.height * TargetHeight);
        public float aspect
        {
            get => fixedAspect ?? (rect.width * TargetWidth) / (rect.height * TargetHeight);
            set => fixedAspect = value;
        }
        public void ResetAspect() => fixedAspect = null;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = orthographicSize, halfWidth = halfHeight * aspect;
            return new Vector3(local.x / (2f * halfWidth) + 0.5f, local.y / (2f * halfHeight) + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = orthographicSize, halfWidth = halfHeight * aspect;
            var local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3((rect.x + v.x * rect.width) * TargetWidth, (rect.y + v.y * rect.height) * TargetHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float vx = (position.x / TargetWidth - rect.x) / rect.width;
            float vy = (position.y / TargetHeight - rect.y) / rect.height;
            return ViewportToWorldPoint(new Vector3(vx, vy, position.z));
        }
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public class Canvas : Behaviour
    {
        int layerId;
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get => layerId; set => layerId = SortingLayer.IsValid(value) ? value : 0; }
        public string sortingLayerName { get => SortingLayer.IDToName(layerId); set => layerId = SortingLayer.NameToID(value); }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}
