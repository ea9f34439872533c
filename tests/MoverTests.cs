// The movers and the shader tester.
using UnityEngine;
using Xunit;

namespace Tests;

public class MoverTests
{
    [Fact]
    public void PickUpModelBobsAndSpins()
    {
        // Over the first 0.25 s the pick-up model turns about 45 degrees, a rate of 180 degrees
        // per second; after 0.5 s it has risen 0.25 units, and at 1.3 s its local height is
        // between 0.1 and 0.2.
        Play.Level(1);
        ContinuousMover model = Play.One<ContinuousMover>();
        Quaternion turn = model.transform.localRotation;
        float y = model.transform.localPosition.y;
        Play.Do("wait 0.25");
        Assert.Equal(45, Quaternion.Angle(turn, model.transform.localRotation), 1.0);
        Play.Do("wait 0.25");
        Assert.Equal(y + 0.25f, model.transform.localPosition.y, 0.01);
        Play.Do("wait 0.8");
        Assert.InRange(model.transform.localPosition.y, 0.1f, 0.2f);
    }

    [Fact]
    public void LocalMoverKeepsFirstExpandLine()
    {
        Play.Menu();
        var mover = new GameObject("Part").AddComponent<LocalMover>();
        mover.transform.localPosition = Vector3.right;
        mover.Retract();
        // Starting from x = 1, the first Expand adds 2 to reach x = 3, and the second Expand is
        // ignored while the part stays expanded; Retract returns it to x = 1, and a fresh
        // Expand(1, ...) moves it to x = 2.
        mover.Expand(2, 0, 0, 0);
        mover.Expand(5, 0, 0, 0);
        Steps.Near(new Vector3(3, 0, 0), mover.transform.localPosition);
        mover.Retract();
        Steps.Near(Vector3.right, mover.transform.localPosition);
        mover.Expand(1, 1, 5, 0);
        Steps.Near(new Vector3(2, 0, 0), mover.transform.localPosition);
    }

    [Fact]
    public void TesterSweepsRatioAndFlipsState()
    {
        Play.Menu();
        var go = new GameObject("Tester");
        var material = new Material();
        go.AddComponent<Renderer>().sharedMaterials = new[] { material };
        go.AddComponent<Tester>();
        // After 0.5 s the material shows state 1 and a distance near 50; by 1.1 s the state has
        // flipped to 0 and the distance is near 10, each within 2.
        Play.Do("wait 0.5");
        Assert.Equal(1, material.floats["Current_State"]);
        Assert.Equal(50, material.floats["Singularity_Distance"], 2.0);
        Play.Do("wait 0.6");
        Assert.Equal(0, material.floats["Current_State"]);
        Assert.Equal(10, material.floats["Singularity_Distance"], 2.0);
    }
}
