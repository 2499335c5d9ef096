/*
 * Tracks and sets which way a sprite faces from the sign of its x scale, with the meaning flipped
 * when defaultIsLeft is set. Queries read lossyScale, so a mirrored parent also turns the result,
 * while setters write only localScale.x and keep its size. bindDireciton locks Left, Right and
 * Inverse, and so every turning method built on them.
 */
using UnityEngine;

public class DirectionHandler : MonoBehaviour
{
    [Tooltip("左向きがデフォルトのキャラクターの場合にチェックします")]
    public bool defaultIsLeft;

    public bool bindDireciton { get; set; }

    public bool isRight
    {
        get
        {
            if(defaultIsLeft)
            {
                // With defaultIsLeft an unflipped sprite looks left, so a negative world x scale
                // means facing right.
                return transform.lossyScale.x < 0;
            }

            return transform.lossyScale.x > 0;
        }
    }

    public Vector2 directionVector
    {
        get
        {
            if(isRight)
            {
                return Vector2.right;
            }

            return Vector2.left;
        }
    }
    public float directionValue
    {
        get
        {
            if(isRight)
            {
                return 1;
            }

            return -1;
        }
    }

    public void SameDirection(DirectionHandler handler)
    {
        if(handler == null){return;}
        if (handler.isRight)
        {
            Right();
        }
        else
        {
            Left();
        }
    }
    public void InverseDirection(DirectionHandler handler)
    {
        if(handler == null){return;}
        if (handler.isRight)
        {
            Left();
        }
        else
        {
            Right();
        }
    }
    public void TurnToTarget(Vector3 position)
    {
        // A target strictly to the right turns right; an equal x counts as left.
        if(transform.position.x - position.x < 0)
        {
            Right();
        }
        else
        {
            Left();
        }
    }

    public void TurnToTargetOtherToOther(Vector3 myRoot, Vector3 position)
    {
        if (myRoot.x - position.x < 0)
        {
            Right();
        }
        else
        {
            Left();
        }
    }
    public bool IsAlreadyTurnTarget(Vector3 position)
    {
        return IsAlreadyTurnTarget(transform.position, position);
    }
    /// <summary>
    /// True when already facing the side where position lies, with the same tie rule as
    /// TurnToTarget.
    /// </summary>
    public bool IsAlreadyTurnTarget(Vector3 myRoot, Vector3 position)
    {
        if (myRoot.x - position.x < 0)
        {
            return isRight;
        }
        else
        {
            return !isRight;
        }
    }

    void Start()
    {
        // Converts a 180-degree y rotation into a scale flip: the rotation is reset to 0 and the
        // local x scale made negative, whatever defaultIsLeft says.
        if (transform.eulerAngles.y == 180)
        {
            _SetRotY(0);
            _SetLocalScaleX(-1);
        }
    }

    public void Left()
    {
        if(bindDireciton)
        {
            return;
        }
        if(!defaultIsLeft)
        {
            _SetLocalScaleX(-1);
        }
        else
        {
            _SetLocalScaleX(1);
        }
    }

    public void Right()
    {
        if(bindDireciton)
        {
            return;
        }
        if(!defaultIsLeft)
        {
            _SetLocalScaleX(1);
        }
        else
        {
            _SetLocalScaleX(-1);
        }
    }

    public void Inverse()
    {
        if(bindDireciton)
        {
            return;
        }
        // Inverse reads the current world facing, so it flips relative to what is shown on screen.
        if(isRight)
        {
            Left();
        }
        else
        {
            Right();
        }
    }

    void _SetRotY(float value)
    {
        Vector3 localEulerAngles = transform.localEulerAngles;
        localEulerAngles.y = value;
        transform.localEulerAngles = localEulerAngles;
    }

    /// <summary>
    /// Keeps the scale's magnitude and sets only its sign; e.g. a scale of 2 with x -1 gives -2.
    /// </summary>
    void _SetLocalScaleX(float x)
    {
        Vector3 localScale = this.transform.localScale;
        localScale.x = Mathf.Abs(localScale.x) * x;
        this.transform.localScale = localScale;
    }
}
