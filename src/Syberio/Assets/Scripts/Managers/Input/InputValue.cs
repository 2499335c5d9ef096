/// <summary>
/// ゲームで使う入力
/// (値を SaveData.inputDatasArray の添字に使う。並びは InputBind のボタン名と同じ)
/// </summary>
public enum InputValue
{
    Jump,
    Attack,
    Shoot,
    Pause,
    Up,
    Down,
    Right,
    Left,
}
