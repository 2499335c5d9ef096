using UnityEngine;

/// <summary>
/// カメラ演出の設定を管理するマネージャ
/// 暗幕(DarknessHandler)とチルトシフト(TiltShiftController)が parameter を参照する
/// 設定の中身は CameraParameter のものをそのまま使う
/// Tag:Manager を付けたオブジェクト(AllManagerの子)に配置する
/// </summary>
public class CameraManager : CameraParameter {
}
