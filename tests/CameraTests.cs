/*
 * Checks that one engine step puts a Follower camera at its target's position plus its offset.
 */
using UnityEngine;
using Xunit;

public class CameraTests : EngineTest
{
    [Fact]
    public void FollowerKeepsItsOffsetFromTheMovingTarget()
    {
        var target = new GameObject("Player");
        var camera = new GameObject("Camera").AddComponent<Follower>();
        camera.targetObject = target;
        camera.offset = new Vector3(0, 1, -10);

        target.transform.position = new Vector3(3, 2, 0);
        EngineHost.Step();

        // The target at (3, 2, 0) plus the offset (0, 1, -10) gives (3, 3, -10), reached after a
        // single Step.
        Assert.Equal(new Vector3(3, 3, -10), camera.transform.position);
    }
}
