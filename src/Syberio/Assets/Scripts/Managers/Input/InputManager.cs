/*
 * Polls the saved input bindings once per frame into current and previous pressed arrays indexed
 * by InputValue, and answers held, just-pressed and direction queries from them. An InputBind on
 * the same object is asked first, and its answer wins whenever it has one. Polling starts only
 * after a coroutine finds the DataManager and sees it finish scene setup, which also turns
 * GetEndNewSceneSetup true. A reject array lets callers mask every input still held until it is
 * released.
 */
using HelperSecond;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace InputSystem
{
    public enum InputType
    {
        Key,
        Axis,
    }
}

[RequireComponent(typeof(InputSystem.InputBind))]
public class InputManager : ManagerBase
{
    /// <summary>
    /// セットアップが終了したかどうかを表す
    /// </summary>
    public bool setupOk = false;

    #region プロパティ
    /// <summary>
    /// When true, every query reports no input, though Update keeps polling.
    /// </summary>
    public bool ignoreInput { get; set; }

    public DataManager dataManager { get; private set; }

    /// <summary>
    /// InputSystemへの参照
    /// </summary>
    public InputSystem.InputBind binder { get; private set; }
    /// <summary>
    /// anyKeyが押されたかどうかを取得する
    /// </summary>
    public bool anyKeyDown
    {
        get
        {
            if (ignoreInput) return false;
            if (GetButtonDown(InputValue.Attack)) return true;
            if (GetButtonDown(InputValue.Jump)) return true;

            return false;
        }
    }
    #endregion プロパティ 

    #region 変数
    [SerializeField]
    public float sensitive = 0.15f;

    /// <summary>
    /// One slot per InputValue member; Update copies current into previous before refreshing, which
    /// gives GetButtonDown its edge.
    /// </summary>
    private bool[] m_InputArray;
    private bool[] m_PrevInputArray;

    /// <summary>
    /// 特定の入力に対して、連続入力/同時入力を抑制する
    /// </summary>
    private bool[] m_RepushRejectArray;

    private void Awake()
    {
        // Array length is the enum's member count, so indexing by (int)InputValue needs the values
        // to run from 0 to count-1.
        var len = Enum.GetValues(typeof(InputValue)).Length;
        // 格納先
        m_InputArray = new bool[len];
        m_PrevInputArray = new bool[len];

        // 初期化
        m_RepushRejectArray = new bool[len];
        binder = GetComponent<InputSystem.InputBind>();

        // 背景Coroutineでセットアップ処理を
        StartCoroutine(_ExecCoroutine_Setup());
    }


    private IEnumerator _ExecCoroutine_Setup()
    {
        // Waits frame by frame for DataManager to exist and then to finish setup, because Update
        // reads its save data.
        while ((this.dataManager = Finder.GetManager<DataManager>()) == null)
        {
            yield return null;
        }

        // データ上書き監視処理
        while (!this.dataManager.GetEndNewSceneSetup())
        {
            yield return null;
        }

        // フラグを上げる
        setupOk = true;
    }

    #endregion 変数

    #region 静的メソッド
    public override bool GetEndNewSceneSetup()
    {
        return this.setupOk;
    }

    /// <summary> 
    /// 押しっぱなし入力を無視する
    /// これを行うことで、連打/or同時押し入力を 未然に防ぐ
    /// </summary>
    public void SetRepushIgnoreAll()
    {
        // Marks every input rejected; Update then reports each as released until a frame where
        // none of its bindings is active.
        for (int i = 0; i < m_RepushRejectArray.Length; i++)
        {
            m_RepushRejectArray[i] = true;
        }
    }

    #endregion 静的メソッド

    #region メソッド

    public bool GetButtonDown(InputValue inputValue)
    {
        if (ignoreInput) return false;
        bool button;
        if (binder.TryGetButtonDown(inputValue.ToString(), out button)) return button;
        // True only on the frame the polled state changes from released to pressed.
        return m_InputArray[(int)inputValue] && !m_PrevInputArray[(int)inputValue];
    }

    public bool GetButton(InputValue inputValue)
    {
        if (ignoreInput) return false;
        bool button;
        if (binder.TryGetButton(inputValue.ToString(), out button)) return button;
        return m_InputArray[(int)inputValue];
    }

    /// <summary>
    /// 方向キーの値を -1 か 0 か 1 のいずれかの値で返す
    /// </summary>
    /// <param name="axis"></param>
    /// <returns></returns>
    public float GetAxisRaw(TypeAxis axis)
    {
        if (ignoreInput) return 0f;
        // When the binder handles axes it returns the value directly, skipping the button mapping
        // below.
        if (binder.bindAxis) return binder.GetAxisRaw(axis.ToString());

        switch (axis)
        {
            case TypeAxis.Horizontal:
                // Right is checked before Left and Up before Down, so holding both of a pair gives
                // 1.
                if (GetButton(InputValue.Right)) return 1f;
                if (GetButton(InputValue.Left)) return -1f;
                break;
            case TypeAxis.Vertical:
                if (GetButton(InputValue.Up)) return 1f;
                if (GetButton(InputValue.Down)) return -1f;
                break;
        }

        return 0f;
    }

    public Dictionary<string, KeyCode[]> _dictionaryKeycode 
    { 
        get 
        {
            return dataManager.saveData._dictionaryKeyCode;
        } 
    }

    private void Update()
    {
        if (!setupOk) return;

        for (int i = 0; i < m_InputArray.Length; i++)
        {
            m_PrevInputArray[i] = m_InputArray[i];
            // Needs an inputDatasArray entry for each InputValue index; the input counts as
            // pressed if any one of its bindings is active.
            var inputs = dataManager.saveData.inputDatasArray[i].m_OneInputArray;
            bool fIsPush = false;
            for (int j = 0; j < inputs.Length; j++)
            {
                if (InputUtil.inst.GetOneInputValue(inputs[j]))
                {
                    fIsPush = true;
                    break;
                }
            }

            // Example: after SetRepushIgnoreAll with Attack held, Attack stays false each frame;
            // the first released frame clears the reject and the next press registers normally.
            if (!fIsPush) m_RepushRejectArray[i] = false;

            if (m_RepushRejectArray[i]) m_InputArray[i] = false;
            else m_InputArray[i] = fIsPush;
        }
    }

    /// <summary>
    /// 方向キーの値を -1 か 0 か 1 のいずれかの値で返す
    /// </summary>
    /// <returns></returns>
    public Vector2 GetAxisRawVec()
    {
        var fRightLeft = GetAxisRaw(TypeAxis.Horizontal);
        var fUpDown = GetAxisRaw(TypeAxis.Vertical);

        return new Vector2(fRightLeft, fUpDown);
    }

    #endregion メソッド
}
