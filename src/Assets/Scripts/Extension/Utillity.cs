/*
 * Returns the value of enum T whose name exactly matches a string, or default(T) when the name is
 * null, empty or unmatched.
 */
using System;
using UnityEngine;

/// <summary>
/// ユーティリティクラス
/// </summary>
public class Utillity {

    /// <summary>
    /// 指定したT型のenum値を返す
    /// </summary>
    public static T GetEnum<T>(string name) where T : struct {
        
        T result = default(T);

        if (string.IsNullOrEmpty(name)) {
            return result;
        }

        // Names are compared by ToString with exact, case-sensitive equality.
        foreach (object enumObj in Enum.GetValues(typeof(T))) {

            // 名前が一致しているかどうか
            if (enumObj.ToString() == name) {
                return (T)enumObj;
            }
        }

        // 一致しない場合は既定値を返す
        return result;
    }
}
