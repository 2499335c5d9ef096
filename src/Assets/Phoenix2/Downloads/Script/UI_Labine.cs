/*
 * Swaps a character face portrait between animated and still images based on player status. Awake
 * finds the child UI_Blink and sets m_Action to the setup step, and Update runs whatever m_Action
 * holds. Setup retries each frame until PlayerManager with its playerControler, SequenceManager
 * and CostumeManager are all found, then switches to the idle step, which runs every frame. Idle
 * compares death, HP state and additive status against cached copies and redraws only when one of
 * them differs. SetDeadSprite and ResumeSprite let other code force the still image or go back to
 * the animated one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Manager.Costume;

public sealed class UI_Labine : MonoBehaviour
{
    public Sprite normal;
    public Sprite dead;
    public Animator mainAnimator;
    public Animator maskAnimator;
    public GameObject objectBlink;
    public Image mainImage;
    public Image deadImage;

    public UIManager _uiManager;

    public bool onceNoMask = false; //次の死亡演出のみ、マスクを外す処理

    public UI_Blink uiBlink { get; private set; }

    private PlayerManager PlayerManager { get; set; }
    private SequenceManager SequenceManager { get; set; }
    private CostumeManager CostumeManager { get; set; }

    private AdditiveStatus CurrentStatus { get; set; }
    private bool CurrentIsAdditiveStatus { get; set; }
    private bool CurrentIsDead { get; set; }
    private PlayerHP_State CurrentHpState { get; set; }


    private void Awake()
    {
        uiBlink = GetComponentInChildren<UI_Blink>();
        uiBlink.SetBlinkMode(true);
        // Setup is deferred to Update because the managers come from Finder lookups that can fail
        // early on; the setup step simply runs again next frame.
        m_Action = _Action_Setup;
    }
    private void Update()
    {
        if (m_Action != null)
        {
            m_Action();
        }
    }

    private void _Action_Setup()
    {
        PlayerManager = Finder.GetManager<PlayerManager>();
        _uiManager = Finder.GetManager<UIManager>();
        SequenceManager = Finder.GetManager<SequenceManager>();
        CostumeManager = Finder.GetManager<CostumeManager>();

        if (PlayerManager != null && PlayerManager.playerControler != null && SequenceManager != null && CostumeManager != null)
        {
            m_Action = _Action_Idle;
        }
    }

    private void _Action_Idle()
    {
        var status = PlayerManager.GetAdditiveStatus();
        var isDead = _uiManager.IsUiDead;
        var hpState = PlayerManager.hpState;

        Sprite newSprite = null;
        bool isChanged = false;

        // Gallery mode returns before the cached state is updated, so after leaving the gallery
        // the next frame compares against the last state seen before it.
        if (SequenceManager.isGallery == true) return; // ギャラリーは強制的にノーマルの顔

        // Only a switch between no status and some status counts as a status change; going from
        // one non-null status to another does not trigger a redraw by itself.
        if (CurrentStatus == null && status != null)
        {
            CurrentIsAdditiveStatus = true;
            isChanged = true;
        }
        if (CurrentIsAdditiveStatus && status == null)
        {
            CurrentIsAdditiveStatus = false;
            isChanged = true;
        }

        if (isDead != CurrentIsDead)
        {
            isChanged = true;
        }

        if (hpState != CurrentHpState)
        {
            isChanged = true;
        }

        if (isChanged == false) return;

        CurrentStatus = status;
        CurrentIsDead = isDead;
        CurrentHpState = hpState;

        string anim = "";
        // Death takes priority over status and HP. When deadUI_Sprite is used, anim is set to
        // "dead" but is not played, because the sprite branch below never touches the animator.
        if (isDead == true)
        {
            if (string.IsNullOrEmpty(PlayerManager.deadUI_AnimationName) == false)
            {
                anim = PlayerManager.deadUI_AnimationName;
            }
            else if (PlayerManager.deadUI_Sprite != null)
            {
                newSprite = PlayerManager.deadUI_Sprite;
                anim = "dead";
            }
            else
            {
                anim = "dead";
            }
        }
        else if (CurrentStatus != null)
        {
            newSprite = CurrentStatus.m_Sprite;
        }
        else
        {
            var hp = CurrentHpState;
            if (hp == PlayerHP_State.Red)
            {
                anim = "bad";
            }
            else
            {
                anim = "default";
            }
        }

        // The flag is consumed by the next redraw, whatever caused it, and keeps the mask off for
        // that redraw only; after that the mask follows isDead.
        if (onceNoMask)
        {
            maskAnimator.SetBool("dead", false);
            onceNoMask = false;
        }
        else
        {
            maskAnimator.SetBool("dead", isDead);
        }

        // Showing a still sprite hides the animated main image and turns blinking off; the sprite
        // is passed through CheckCostumeSprite first.
        if (newSprite != null)
        {
            mainImage.enabled = false;
            deadImage.enabled = true;
            deadImage.sprite = CostumeManager.CheckCostumeSprite(newSprite);
            uiBlink.SetBlinkMode(false);
        }
        else
        {
            mainImage.enabled = true;
            deadImage.enabled = false;
            mainAnimator.Play(anim);
            uiBlink.SetBlinkMode(true);
        }

        // Blink stays on only for the plain default face. For example, alive with no status and HP
        // Red gives anim "bad": the else branch turns blink on, then this turns it off again.
        if (isDead || anim != "default")
        {
            uiBlink.SetBlinkMode(false);
        }
    }

    /// <summary>
    /// Does the same display switch as idle's sprite branch but leaves the cached state alone, so
    /// idle overwrites it at the next change it detects.
    /// </summary>
    public void SetDeadSprite(Sprite sprite)
    {
        mainImage.enabled = false;
        deadImage.enabled = true;
        deadImage.sprite = CostumeManager.CheckCostumeSprite(sprite);
        uiBlink.SetBlinkMode(false);
    }
    public void ResumeSprite()
    {
        mainImage.enabled = true;
        deadImage.enabled = false;
        uiBlink.SetBlinkMode(true);
    }



    private System.Action m_Action;
}
