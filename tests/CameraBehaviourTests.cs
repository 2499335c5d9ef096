/*
 * Checks the stage camera rig against a small stage: a 20 by 6 ClipArea with the player at (-2,
 * -1). Every test but the grid fade calls BuildStage first. BuildStage builds AllManager with
 * CameraManager, then loads the stage scene additively. The fields it fills give the tests the
 * manager, the player, the camera and the ClipArea. The tests then move the player, switch
 * settings on CameraManager or call camera components directly. They step the host and compare
 * positions, modes and render state.
 */
using NORROVIO.AnimationSupport.Function;
using NORROVIO.Camera.PostProcess;
using NORROVIO.Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using Xunit;

/// <summary>
/// The stage camera rig as the start program builds it: "NormalCamera" under Root with the
/// clip, shake, transform, interpolation, view port, tilt shift and darkness components,
/// following the player inside the ClipArea; CameraManager under AllManager.
/// </summary>
public class CameraBehaviourTests : EngineTest
{
    /// <summary>
    /// These fields are set by BuildStage's build callbacks and shared by the checks of one test.
    /// </summary>
    CameraManager m_CameraManager;
    GameObject m_Player, m_Camera;
    ClipArea m_Clip;

    Vector3 CameraPosition => m_Camera.transform.position;

    /// <summary>
    /// The manager objects are built first, then the Stage scene is registered, loaded additively
    /// and given two frames. If withAreaLight is false, the AreaLight child is left out, for the
    /// darkness test that needs it absent.
    /// </summary>
    void BuildStage(bool withAreaLight = true)
    {
        EngineHost.Build(() =>
        {
            var all = new GameObject("AllManager") { tag = "Manager" };
            all.AddComponent<AllManager>();
            var manager = new GameObject("CameraManager") { tag = "Manager" };
            manager.transform.SetParent(all.transform);
            m_CameraManager = manager.AddComponent<CameraManager>();
        });
        SceneManager.RegisterScene("Stage", () =>
        {
            var root = GameScenes.NewRoot("Root");
            root.AddComponent<Stage>();
            m_Clip = GameScenes.Child(root, "ClipArea").AddComponent<ClipArea>();
            m_Clip.width = 20f;
            m_Clip.height = 6f;
            m_Player = GameScenes.Child(root, "Player", "Player");
            m_Player.transform.position = new Vector3(-2f, -1f, 0f);
            if (withAreaLight) GameScenes.Child(root, "AreaLight", "AreaLight");
            m_Camera = GameScenes.BuildStageCamera(root, Vector3.zero);
        });
        SceneManager.LoadScene("Stage", LoadSceneMode.Additive);
        EngineHost.RunFrames(2);
    }

    [Fact]
    public void MainCameraFollowsThePlayerAndStopsAtTheClipAreaEdge()
    {
        BuildStage();
        // The camera starts on the player at once, at z = -10.
        Assert.Equal(new Vector3(-2f, -1f, -10f), CameraPosition);

        m_Player.transform.position = new Vector3(1f, -1f, 0f);
        EngineHost.Step();
        Assert.InRange(CameraPosition.x, -1.9f, 0.9f);   // on its way, smoothed
        EngineHost.RunSeconds(1f);
        // After one second it has settled on the player's x.
        Assert.Equal(1f, CameraPosition.x, 3);

        // With the player far beyond the ClipArea, the camera stops at the area's maximum x and y
        // and keeps z.
        m_Player.transform.position = new Vector3(30f, 9f, 0f);
        EngineHost.RunSeconds(2f);
        Assert.Equal(m_Clip.xCameraMax, CameraPosition.x, 3);
        Assert.Equal(m_Clip.yCameraMax, CameraPosition.y, 3);
        Assert.Equal(-10f, CameraPosition.z);
    }

    [Fact]
    public void AnimationEventShakeOffsetsTheCameraFullyAndSettlesBackExactly()
    {
        BuildStage();
        var boss = new GameObject("Boss");
        // A counted NORMAL shake of two waves, each 0.25 long, with magnitude 10.
        boss.AddComponent<CameraShaker>().dataArray = new[]
        {
            new CameraShaker.Data { label = "stomp", typeShake = ShakeCamera.TypeShake.NORMAL, m_IsCountShake = true, waveLength = 0.25f, m_ShakeCount = 2, magnitude = 10f },
        };
        EngineHost.Step();
        var rest = CameraPosition;

        // The shake is triggered by message, the way an animation event calls CameraShaker_Shake
        // with a label.
        boss.SendMessage("CameraShaker_Shake", "stomp");
        float largest = 0f;
        // The loop tracks the largest y offset from rest over 40 steps; by the end the shake must
        // no longer be active.
        for (int i = 0; i < 40; i++)
        {
            EngineHost.Step();
            largest = Mathf.Max(largest, Mathf.Abs(CameraPosition.y - rest.y));
        }

        Assert.InRange(largest, 0.095f, 0.1001f);   // magnitude 10 / 100, not smoothed away
        Assert.False(m_Camera.GetComponent<ShakeCamera>().normalShake.isActive);
        // After the shake ends, the camera is back at exactly the rest position, not merely close
        // to it.
        Assert.Equal(rest, CameraPosition);
    }

    [Fact]
    public void EndlessShakeRunsUntilStopShake()
    {
        BuildStage();
        var rest = CameraPosition;
        var shake = m_Camera.GetComponent<ShakeCamera>();

        // isNoLimit keeps the base shake alive; after 3 s it is still active.
        shake.CallShake(ShakeCamera.TypeShake.BASE, new ShakeCameraParam { isNoLimit = true, frequency = 4f, magnitude = 0.03f });
        EngineHost.RunSeconds(3f);
        Assert.True(shake.baseShake.isActive);

        // StopShake ends the shake within two frames, and the camera returns exactly to rest.
        shake.CallShake(ShakeCamera.TypeShake.BASE, ShakeCameraParam.StopShake);
        EngineHost.RunFrames(2);
        Assert.False(shake.baseShake.isActive);
        Assert.Equal(rest, CameraPosition);
    }

    [Fact]
    public void DelegatedCameraLeavesThePlayerForAScriptedLerpMove()
    {
        BuildStage();
        var cameraTransform = m_Camera.GetComponent<CameraTransform>();
        // While delegated, the camera stops following the player, so moving the player to x = -5
        // has no effect during the lerp.
        m_Camera.GetComponent<DelegatableControl>().delegated = true;

        // The lerp goes to x = 4 over 1 s from a start of x = -2. Halfway, x lies between 0.5 and
        // 3.5; afterwards the camera is exactly at (4, -1), with y kept.
        cameraTransform.LerpMovePosX(4f, 1f);
        m_Player.transform.position = new Vector3(-5f, -1f, 0f);
        EngineHost.RunSeconds(0.5f);
        Assert.True(cameraTransform.IsLerpMoving);
        Assert.InRange(cameraTransform.position.x, 0.5f, 3.5f);

        EngineHost.RunSeconds(1.5f);
        Assert.False(cameraTransform.IsLerpMoving);
        Assert.Equal(new Vector2(4f, -1f), cameraTransform.position);
        Assert.Equal(4f, CameraPosition.x, 3);

        // Handing control back makes the camera follow the player again, clamped by the ClipArea.
        m_Camera.GetComponent<DelegatableControl>().delegated = false;
        EngineHost.RunSeconds(2f);
        Assert.Equal(m_Clip.ClampX(-5f), CameraPosition.x, 3);
    }

    [Fact]
    public void InterpolationResetSnapsToATeleportedPlayerWithinOneFrame()
    {
        BuildStage();
        m_Player.transform.position = new Vector3(6f, 1f, 0f);
        EngineHost.Step();
        // One step after a jump to x = 6, the smoothed camera has not yet arrived.
        Assert.NotEqual(6f, CameraPosition.x);

        m_Player.transform.position = new Vector3(-9f, 0.5f, 0f);
        // Reset before the step makes the next frame land on the target. x is clamped to
        // xCameraMin since -9 is past the left edge, and y = 0.5 is kept.
        m_Camera.GetComponent<InterpolationCamera>().Reset();
        EngineHost.Step();
        Assert.Equal(new Vector3(m_Clip.xCameraMin, 0.5f, -10f), CameraPosition);
    }

    [Fact]
    public void DarkMaskFollowsThePlayerWhileCameraManagerEnablesIt()
    {
        BuildStage();
        var darkness = m_Camera.GetComponent<DarknessHandler>();
        var mask = m_Camera.GetComponentInChildren<Follower>(true);
        Assert.Equal(DarknessHandler.Mode.None, darkness.mode);
        Assert.False(mask.gameObject.activeSelf);

        // Enabling the setting on CameraManager must, within three frames, switch DarknessHandler
        // to FollowMask and activate the Follower mask at the player's position.
        m_CameraManager.parameter.enableDarkMask = true;
        EngineHost.RunFrames(3);
        Assert.Equal(DarknessHandler.Mode.FollowMask, darkness.mode);
        Assert.True(mask.gameObject.activeSelf);
        Assert.Equal(m_Player.transform.position, mask.transform.position);

        // A mode chosen in the options stays while the setting is unchanged.
        darkness.mode = DarknessHandler.Mode.RenderTexture;
        EngineHost.RunFrames(3);
        Assert.Equal(DarknessHandler.Mode.RenderTexture, darkness.mode);
        // RenderTexture mode gives the camera a target texture and hides the mask.
        Assert.NotNull(m_Camera.GetComponent<Camera>().targetTexture);
        Assert.False(mask.gameObject.activeSelf);

        // Turning the setting off returns the mode to None, removes the target texture and hides
        // the RenderSprite child.
        m_CameraManager.parameter.enableDarkMask = false;
        EngineHost.RunFrames(3);
        Assert.Equal(DarknessHandler.Mode.None, darkness.mode);
        Assert.Null(m_Camera.GetComponent<Camera>().targetTexture);
        Assert.False(m_Camera.transform.Find("RenderSprite").gameObject.activeSelf);
    }

    [Fact]
    public void StageWithoutAreaLightTakesTheDarkMaskSettingQuietly()
    {
        BuildStage(withAreaLight: false);
        var errors = new System.Collections.Generic.List<string>();
        // Only errors and exceptions are collected. The handler is removed in finally, so a
        // failure during the frames does not leave it attached to the static event.
        System.Action<LogType, string> onLog = (type, text) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text); };
        Debug.Logged += onLog;
        try
        {
            m_CameraManager.parameter.enableDarkMask = true;
            EngineHost.RunFrames(3);
        }
        finally { Debug.Logged -= onLog; }

        // The mode still switches to FollowMask, but with no AreaLight there is no Follower child,
        // and nothing is logged as an error.
        Assert.Equal(DarknessHandler.Mode.FollowMask, m_Camera.GetComponent<DarknessHandler>().mode);
        Assert.Null(m_Camera.GetComponentInChildren<Follower>(true));
        Assert.Empty(errors);
    }

    [Fact]
    public void TiltShiftTakesItsSettingsFromCameraManagerAndCentresOnThePlayer()
    {
        BuildStage();
        var tilt = m_Camera.GetComponent<TiltShift>();
        // TiltShift starts disabled. Once enabled after the manager's parameter is set, it has
        // taken those settings by the end of the one-second run.
        Assert.False(tilt.enabled);

        m_CameraManager.parameter.tiltShift = new CameraParameter.TiltShiftParameter
        {
            mode = TiltShift.TiltShiftMode.TiltShiftMode, maxBlurSize = 12f, blurArea = 3f, preview = true, yOffset = 0.5f,
        };
        tilt.enabled = true;
        EngineHost.RunSeconds(1f);

        Assert.Equal(TiltShift.TiltShiftMode.TiltShiftMode, tilt.mode);
        Assert.Equal(12f, tilt.maxBlurSize);
        Assert.Equal(3f, tilt.blurArea);
        // preview = true shows up as Preview quality.
        Assert.Equal(TiltShift.TiltShiftQuality.Preview, tilt.quality);
        Assert.Equal(0.5f, tilt.IrisPositionU, 3);
        // V is the centre 0.5 shifted by yOffset 0.5 divided by StaticValue.worldHeight; U stays
        // at 0.5.
        Assert.Equal(0.5f + 0.5f / StaticValue.worldHeight, tilt.IrisPositionV, 3);
    }

    [Fact]
    public void FixViewPortBandsTheScreenToTheGameAspect()
    {
        // The screen size is saved so that finally can restore it for later tests.
        int width = Screen.width, height = Screen.height;
        try
        {
            BuildStage();
            var camera = m_Camera.GetComponent<Camera>();

            // Height is 552 / 800 = 0.69 of the screen, and each band is (1 - 0.69) / 2 = 0.155.
            Screen.SetResolution(1064, 800, false);   // taller than 1064x552: bands above and below
            EngineHost.Step();
            Assert.Equal(0.155f, camera.rect.y, 4);
            Assert.Equal(0.69f, camera.rect.height, 4);
            Assert.Equal(1f, camera.rect.width);

            // At twice the width, the view's width is 1064 / 2128 = 0.5 and x = (1 - 0.5) / 2 =
            // 0.25.
            Screen.SetResolution(2128, 552, false);   // wider: bands left and right
            EngineHost.Step();
            Assert.Equal(0.25f, camera.rect.x, 4);
            Assert.Equal(0.5f, camera.rect.width, 4);
            Assert.Equal(1f, camera.rect.height);
        }
        finally { Screen.SetResolution(width, height, Screen.fullScreen); }
    }

    [Fact]
    public void TrackRailCameraRunsAlongTheRailAndHoldsItsEnds()
    {
        BuildStage();
        GameObject railCamera = null;
        EngineHost.Build(() =>
        {
            // The rail's children are made in the order p0, p2, p1. With the player at x = 2.5,
            // the expected camera (2.5, 1) lies halfway along the straight segment from p0 (0, 0)
            // to p1 (5, 2).
            var rail = new GameObject("Rail").AddComponent<TrackRail>();
            GameScenes.Child(rail.gameObject, "p0").transform.position = new Vector3(0f, 0f, 0f);
            GameScenes.Child(rail.gameObject, "p2").transform.position = new Vector3(10f, 0f, 0f);
            GameScenes.Child(rail.gameObject, "p1").transform.position = new Vector3(5f, 2f, 0f);
            railCamera = new GameObject("RailCamera");
            // The rail camera starts at z = -10, which every check below expects to be kept.
            railCamera.transform.position = new Vector3(0f, 0f, -10f);
            railCamera.AddComponent<DelegatableControl>();
            var track = railCamera.AddComponent<TrackRailCamera>();
            track.follower = m_Player;
            track.trackRail = rail;
            railCamera.AddComponent<CameraTransform>();
        });

        m_Player.transform.position = new Vector3(2.5f, 0f, 0f);
        EngineHost.Step();
        Assert.Equal(new Vector3(2.5f, 1f, -10f), railCamera.transform.position);

        // Past either end of the rail the camera holds the end point: x = 12 gives p2 (10, 0), and
        // x = -3 gives p0 (0, 0).
        m_Player.transform.position = new Vector3(12f, 0f, 0f);
        EngineHost.Step();
        Assert.Equal(new Vector3(10f, 0f, -10f), railCamera.transform.position);

        m_Player.transform.position = new Vector3(-3f, 0f, 0f);
        EngineHost.Step();
        Assert.Equal(new Vector3(0f, 0f, -10f), railCamera.transform.position);
    }

    [Fact]
    public void CameraFollowerBackgroundMovesAtItsRateOfTheCamera()
    {
        BuildStage();
        var far = new GameObject("FarBG");
        far.transform.position = new Vector3(1f, 2f, 5f);
        // At rate 0.5 the background's x moves half as far from 1 as the camera's x does, and y
        // and z stay put. A camera at x = 5, for example, would give 1 + 4 × 0.5 = 3.
        far.AddComponent<CameraFollower>().rate = 0.5f;

        m_Player.transform.position = new Vector3(5f, -1f, 0f);
        EngineHost.RunSeconds(2f);

        Assert.Equal(new Vector3(1f + (CameraPosition.x - 1f) * 0.5f, 2f, 5f), far.transform.position);
    }

    [Fact]
    public void GlidFadeOutCoarsensTheGridOverItsTimeAndFadeInRestoresIt()
    {
        Glid glid = null;
        EngineHost.Build(() =>
        {
            // Glid only needs a camera tagged UICamera here. The material has a null shader, and
            // the setting asks for a 1 s fade with div 16.
            var uiCamera = new GameObject("UICamera") { tag = "UICamera" };
            uiCamera.AddComponent<Camera>();
            glid = uiCamera.AddComponent<Glid>();
            glid.mat = new Material((Shader)null);
            glid.setting = new Glid.Setting { time = 1f, div = 16f };
        });
        EngineHost.Step();
        // Before any fade, the material is not in use.
        Assert.False(glid._useMaterial);

        glid.FadeOut();
        EngineHost.RunSeconds(0.5f);
        // Halfway through the fade out the grid value lies between 2 and 33. At the end it is 552
        // / 16 = 34.5, and exection is false.
        Assert.InRange(glid.data.current, 2f, 33f);
        Assert.True(glid._useMaterial);
        EngineHost.RunSeconds(0.6f);
        Assert.Equal(552f / 16f, glid.data.current);
        Assert.False(glid.exection);

        // Fading in for 1.1 s brings the value back to 1 and stops using the material.
        glid.FadeIn();
        EngineHost.RunSeconds(1.1f);
        Assert.Equal(1f, glid.data.current);
        Assert.False(glid._useMaterial);
    }
}
