/*
 * Keeps a fixed number of instance slots per prefab, keyed by the prefab's object name, and
 * creates enemies into free slots on request.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyGenerator : MonoBehaviour
{
    [System.Serializable]
    public class Target
    {
        public GameObject m_Original;
        public int m_MaxNum;
        public GenerateEnemy[] m_GenerateArray;
    }
    public Dictionary<string, Target> m_DictTarget;
    public Target[] m_TargetArray;

    public void Awake()
    {
        this.m_DictTarget = new Dictionary<string, Target>();
        // Each prefab gets m_MaxNum empty slots; two prefabs with the same name make
        // Dictionary.Add throw.
        for (var i = 0; i < m_TargetArray.Length; i++)
        {
            var target = m_TargetArray[i];
            target.m_GenerateArray = new GenerateEnemy[target.m_MaxNum];
            this.m_DictTarget.Add(target.m_Original.name, target);
        }
    }

    /// <summary>
    /// Returns null for an unknown label or when every slot is filled; otherwise instantiates into
    /// the first empty slot, marks it with GenerateEnemy and returns the instance's T, which is
    /// null if the prefab has none.
    /// </summary>
    public T RentEnemy<T>(System.String label, Vector3 pos, Quaternion rot)
        where T : Component
    {
        if (!this.m_DictTarget.ContainsKey(label))
        {
            return null;
        }

        var target = this.m_DictTarget[label];
        for (int i = 0; i < target.m_GenerateArray.Length; i++)
        {
            if (target.m_GenerateArray[i] == null)
            {
                var obj = Instantiate(target.m_Original, pos, rot);
                target.m_GenerateArray[i] = obj.AddComponent<GenerateEnemy>();
                return obj.GetComponent<T>();
            }
        }

        return null;
    }
};
