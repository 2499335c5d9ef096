/*
 * Sinks a character into soft ground. After StartSink, each physics step moves the character down
 * and its GroundPoint child up by the same amount, so with no rotation or scaling the ground point
 * holds still in the world and its local offset is the sink depth. Reaching deadDepth kills the
 * character through DamageManager with a sink death animation. After EndSink, horizontal velocity
 * in the chosen direction raises the character until the ground point is back at its starting
 * local height, and the state returns to Idle.
 */
using UnityEngine;

public class SinkAction : MonoBehaviour, IPausable {
    public enum State {
        Idle,
        Sink,
        Resume,
        Dead,
    }

    private GameObject targetObject;
    private Rigidbody2D targetRigidbody2D;
    private GameObject groundObject;
    private GroundChecker groundChecker;
    private State _state;
    public float sinkSpeed;
    public float resumeRate;
    public bool isLeftResume;
    public float deadDepth;
    public AudioClip deadVoice;
    public Sprite DeadUI_Sprite;
    private float _initialY;

    public bool isSinking { get; private set; }

    /// <summary>
    /// This is the distance of the ground point from its starting local height: starting at -0.5
    /// and now at -0.2 gives 0.3.
    /// </summary>
    public float depth {
        get {
            if (groundObject == null) {
                return 0.0f;
            }
            return Mathf.Abs(_initialY - groundObject.transform.localPosition.y);
        }
    }

    public void StartSink() {
        isSinking = true;
        _state = State.Sink;
    }

    public void EndSink() {
        isSinking = false;
        _state = State.Resume;
    }

    private void _State_Sink() {
        float deltaY = Time.deltaTime * sinkSpeed;

        // Sinking only progresses while grounded, but the death check below runs on every step.
        if (groundChecker.isGround) {
            _PositionUpdate_Sink(deltaY);
        }

        if (depth >= deadDepth) {
            // Moving to Dead, which has no per-step work, keeps this check from repeating.
            var weapon = Finder.GetManager<DamageManager>().MustDie();

            weapon.gameObject.AddComponent<DeadProcess.Default>().animationName = "sink";
            weapon.deadUI_Sprite = this.DeadUI_Sprite;
            targetObject.GetComponent<DeadAction>().deadVoice = deadVoice;
            _state = State.Dead;
        }
    }

    private void _State_Dead() {
        
    }

    private void _State_SinkEnd() {
        // Rise speed comes from horizontal velocity: velocity.x 2, resumeRate 0.5 and a 0.02 s
        // step give a rise of 0.02. isLeftResume flips the sign so moving left raises instead, and
        // moving the other way or standing still does nothing.
        var deltaY = targetRigidbody2D.velocity.x * resumeRate * Time.deltaTime;
        if (isLeftResume) {
            deltaY *= -1.0f;
        }
        if(deltaY <= 0) {
            return;
        }

        if (_PositionUpdate_Resume(deltaY)) {
            _state = State.Idle;
        }
    }

    private void _State_Idle() {
    }

    private void _PositionUpdate_Sink(float sinkY) {
        groundObject.transform.Translate(Vector3.up * sinkY);
        targetObject.transform.Translate(Vector3.down * sinkY);
    }

    private bool _PositionUpdate_Resume(float sinkY)
    {
        targetObject.transform.Translate(Vector3.up * sinkY);
        groundObject.transform.Translate(Vector3.down * sinkY);

        // Once the ground point passes below its starting height it is snapped back to that height
        // exactly, and the resume is reported as finished.
        if (_initialY > groundObject.transform.localPosition.y) {
            var vec = groundObject.transform.localPosition;
            vec.y = _initialY;
            groundObject.transform.localPosition = vec;
            return true;
        }
        return false;
    }

    private void Awake() {
        targetObject = this.gameObject;
        targetRigidbody2D = GetComponent<Rigidbody2D>();
        groundObject = GetComponentInChildren<GroundPoint>().gameObject;
        groundChecker = GetComponent<GroundChecker>();

        _initialY = groundObject.transform.localPosition.y;
    }

	private void FixedUpdate() {
        switch(_state) {
                case State.Sink: {
                    _State_Sink();
                    break;
                }
                case State.Resume: {
                    _State_SinkEnd();
                    break;
                }
                case State.Idle: {
                    _State_Idle();
                    break;
                }
                case State.Dead: {
                        _State_Dead();
                        break;
                }
        }    
    }

    public void Pause() {
    }

    public void UnPause() {
    }
}
