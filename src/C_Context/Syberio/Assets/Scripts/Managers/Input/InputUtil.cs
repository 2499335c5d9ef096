/*
 * Lazily created singleton that answers whether a saved key or axis binding is active right now,
 * by forwarding to a swappable IInput backend (a UnityInput by default, replaced through
 * SetIInput). It also scans every input to report which key or axis is being pressed right now. It
 * can also snapshot the axes already active so that later scans skip them. SnapIgnoreAxisType has
 * to run before GetCurrentAxisType for that filtering to take effect.
 */
using InputSystem;
using UnityEngine;
using System.Linq;
using System;

public class InputUtil
{
    private static InputUtil m_inst;
    /// <summary>
    /// Created on first access and then reused by every caller.
    /// </summary>
    public static InputUtil inst { get { if (m_inst == null) m_inst = new InputUtil(); return m_inst; } }

    private InputSystem.IInput m_InputInterface;

    /// <summary>
    /// Axis types recorded by SnapIgnoreAxisType; GetCurrentAxisType skips these until
    /// ClearSnapIgnoreAxisType or the next snapshot empties the set.
    /// </summary>
    private System.Collections.Generic.HashSet<AxisType> ignoreAxisType = new System.Collections.Generic.HashSet<AxisType>();

    private InputUtil()
    {
        m_InputInterface = new InputSystem.UnityInput();
    }

    public void SetIInput(InputSystem.IInput iInput)
    {
        m_InputInterface = iInput;
    }

    /// <summary>
    /// 何かしらの入力がされたらfalseがTrueに
    /// </summary>
    /// <returns></returns>
    public bool GetOneInputValue(SaveData.OneInput input)
    {
        // Any input type other than Key or Axis falls through to false.
        switch (input.m_InputType)
        {
            case InputType.Key:
                {
                    return GetKeyCode(input.m_KeyCode);
                }

            case InputType.Axis:
                {
                    return GetOnAxisValue(input.m_AxisType);
                }


        }

        return false;
    }

    private bool GetKeyCode(KeyCode code)
    {
        return m_InputInterface.GetKeyCode(code);
    }

    private bool GetOnAxisValue(AxisType type)
    {
        return m_InputInterface.GetOnAxisValue(type);
    }

    public void ClearSnapIgnoreAxisType()
    {
        ignoreAxisType.Clear();
    }

    public void SnapIgnoreAxisType()
    {
        // Clears first so the set holds only axes active at this call, not ones left from an
        // earlier snapshot.
        ClearSnapIgnoreAxisType();

        // Checks axis values 0 through 55 in order, the same range GetCurrentAxisType scans.
        for (int i = 0; i < 56; i++)
        {
            if (GetOnAxisValue((AxisType)i))
            {
                ignoreAxisType.Add((AxisType)i);
            }
        }
    }

    public AxisType GetCurrentAxisType()
    {
        // Returns the lowest-numbered active axis not in the ignore set; e.g. if axis 3 was active
        // at the snapshot and axes 3 and 7 are active now, 7 is returned.
        for (int i = 0; i < 56; i++)
        {
            var type = (AxisType)i;
            if (!ignoreAxisType.Contains(type) && GetOnAxisValue(type))
            {
                return type; // 何かしらのアナログスティックの入力が行われていた場合はなにかしらの値が返ってくるはず。
            }
        }
        return AxisType.None;
    }

    public KeyCode GetCurrentKeyCode()
    {
        // Walks the KeyCode values in the order Enum.GetValues gives them (sorted by underlying
        // value) and returns the first one pressed, so with several keys held the lowest value
        // wins.
        var enumValues = System.Enum.GetValues(typeof(KeyCode)) as KeyCode[];
        for (int i = 0; i < enumValues.Length; i++)
        {
            if (GetKeyCode(enumValues[i]))
            {
                 return enumValues[i];
            }
        }

        return KeyCode.None;
    }

    public DefaultStickType GetDefaultStickType()
    {
        var joystickNames = Input.GetJoystickNames();

        // Returns on the first joystick name longer than 15 characters: over 30 gives XBox, 16 to
        // 30 gives PS4; shorter or empty names are skipped, and if none qualifies the result is
        // XBox.
        for (int i = 0; i < joystickNames.Length; i++)
        {
            if (joystickNames[i].Length > 30)
            {
                return DefaultStickType.XBox;
            }
            else if (joystickNames[i].Length > 15)
            {
                return DefaultStickType.PS4;
            }
        }

        return DefaultStickType.XBox;
    }

}
