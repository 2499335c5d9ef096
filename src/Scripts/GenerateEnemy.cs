/*
 * Marker component EnemyGenerator adds to each instance it creates.
 */
using UnityEngine;

public class GenerateEnemy : MonoBehaviour
{
    public void Awake()
    {
    }
};
