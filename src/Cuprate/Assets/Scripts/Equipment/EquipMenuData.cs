using UnityEngine;

namespace EquipDB
{
    /// <summary>
    /// 装備用メニューデータ
    /// </summary>
    [System.Serializable]
    [CreateAssetMenu]
    public class EquipMenuData : ScriptableObject
    {

    }
}
