/*
 * Builds a flat 5.32 by 2.76 quad filled with textureColor and keeps it centred on the main
 * camera's x and y every frame.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class CameraFollowMask : MonoBehaviour
{
    public Material material;
    public Color textureColor;

    private GameObject _followCamera;
    private Texture2D _maskTexture;
    private MeshRenderer _renderer;
    private Material _material;

    void Awake()
    {
        _followCamera = GameObject.FindWithTag("MainCamera");
        // A one-pixel texture gives the whole quad a single colour.
        _maskTexture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
        _maskTexture.SetPixel(0, 0, textureColor);
        _maskTexture.Apply();
        // A material copy, so changing its texture and colour leaves the shared asset untouched.
        _material = Instantiate(material);

        var maskW = 5.32f;
        var maskH = 2.76f;

        var minX = -maskW / 2f;
        var maxX = maskW / 2f;
        var minY = -maskH / 2f;
        var maxY = maskH / 2f;

        // Corners go bottom-left, bottom-right, top-right, top-left, centred on the object's
        // origin, and the UVs map the same corners of the texture.
        Vector3[] vertices =
        {
            new Vector3(minX, minY, 0),
            new Vector3(maxX, minY, 0),
            new Vector3(maxX, maxY, 0),
            new Vector3(minX, maxY, 0)
        };
        // Two triangles sharing the 0 to 2 diagonal cover the quad.
        int[] triangles =
        {
            0, 2, 1,
            2, 0, 3
        };
        Vector2[] uv =
        {
            new Vector2(0, 0),
            new Vector2(1, 0),
            new Vector2(1, 1),
            new Vector2(0, 1)
        };

        var mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = uv;

        mesh = new Mesh();
        mesh.name = "CameraFollowMask mesh";
        GetComponent<MeshFilter>().mesh = mesh;
        var renderer = GetComponent<MeshRenderer>();
        renderer.receiveShadows = false;
        renderer.sharedMaterial = _material;
        _material.mainTexture = _maskTexture;
        _material.color = textureColor;

        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = uv;
    }


    /// <summary>
    /// LateUpdate runs after all Update calls, so the camera's movement for the frame is already in
    /// place; the mask keeps its own z.
    /// </summary>
    void LateUpdate()
    {
        var newPosition = _followCamera.transform.position;
        newPosition.z = transform.position.z;
        transform.position = newPosition;
    }
}
