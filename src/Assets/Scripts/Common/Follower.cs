/*
 * Each frame places this object at targetObject's position plus offset.
 */
using UnityEngine;

public class Follower : MonoBehaviour
{
    public GameObject targetObject;
    public Vector3 offset;

    public void Update()
    {
        transform.position = targetObject.transform.position + offset;
    }
}
