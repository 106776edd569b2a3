/*
 * Drives TireCollider through the example's helpers, sending engine messages by hand and reading
 * the ConfigurableJoint it puts on the car. The theory checks the joint made on touching solid
 * ground, with and without a Rigidbody on the ground; one fact rolls the car off the ground's edge
 * and steps physics before the joint is removed; the last checks UpdateContract against the shared
 * UpdateDispatcher, with this class as the counted handler.
 */
using UnityEngine;
using UpdateDispatching;
using Xunit;
using static Program;

/// <summary>
/// TireCollider in the example's scene; also the handler that the contract test counts.
/// </summary>
public class TireColliderTests : IFixedUpdateHandler
{
    /// <summary>
    /// xUnit builds a new instance for each test, so only the contract test's own steps raise this
    /// count.
    /// </summary>
    private int m_FixedUpdates;

    void IFixedUpdateHandler.OnFixedUpdate()
    {
        m_FixedUpdates++;
    }

    [Theory]
    [InlineData(false, "(0.00, 40.00, 0.00)")]
    [InlineData(true, "(0.00, 40.50, 0.00)")]
    public void SolidGroundGetsAJointPushingTheRimOut(bool inHasBody, string inConnectedAnchor)
    {
        var car = MakeCar();
        var ground = MakeGround();
        var body = inHasBody ? ground.gameObject.AddComponent<Rigidbody>() : null;
        car.SendMessage("OnTriggerEnter", ground);
        var joint = car.GetComponent<ConfigurableJoint>();
        Assert.True(car.GetComponent<BoxCollider>().isTrigger && joint.configuredInWorldSpace && !joint.autoConfigureConnectedAnchor);
        Assert.Equal((ConfigurableJointMotion.Limited, 0.01f, 10000f, 100f), (joint.xMotion, joint.linearLimit.contactDistance, joint.linearLimitSpring.spring, joint.linearLimitSpring.damper));
        // The two connected anchors differ by 0.5, the ground object's distance below zero, when
        // the ground carries a Rigidbody.
        Assert.Equal("(0.00, -0.50, 0.00) (0.00, -1.00, 0.00) (0.00, 0.00, 1.00) " + inConnectedAnchor, $"{joint.anchor} {joint.axis} {joint.secondaryAxis} {joint.connectedAnchor}");
        Assert.Same(body, joint.connectedBody);
    }

    // Rolled past the ground's edge, the rim faces that edge at 45 degrees.
    [Fact]
    public void JointsFollowTheWheelUntilTheColliderLeavesOrTheTireIsDisabled()
    {
        var car = MakeCar();
        var ground = MakeGround();
        var trigger = MakeGround();
        trigger.isTrigger = true;
        car.SendMessage("OnTriggerEnter", ground);
        var groundJoint = car.GetComponent<ConfigurableJoint>();
        car.SendMessage("OnTriggerEnter", MakeGround());
        var lostGround = MakeGround();
        car.SendMessage("OnTriggerEnter", lostGround);
        Object.Destroy(lostGround);
        car.SendMessage("OnTriggerEnter", trigger);
        car.SendMessage("OnTriggerExit", trigger);
        // At x 5.3 the car is 0.3 past the ground's half-width of 5 and 0.3 above its top, so the
        // 0.5 reach from the first test's anchor becomes 0.5 × -0.707 ≈ -0.35 on both axes.
        car.transform.position = new Vector3(5.3f, 0.3f, 0f);
        FixedStep();
        Assert.Equal("(-0.35, -0.35, 0.00) (33.28, 28.28, 0.00)", $"{groundJoint.anchor} {groundJoint.connectedAnchor}");
        car.SendMessage("OnTriggerExit", ground);
        Assert.False(groundJoint);
        Assert.Single(car.GetComponents<ConfigurableJoint>());
        car.SendMessage("OnDisable", null);
        Assert.Empty(car.GetComponents<ConfigurableJoint>());
    }

    [Fact]
    public void ContractRegistersOnceUntilDeregistered()
    {
        var contract = new UpdateContract();
        Assert.False(contract.TryDeregisterFixedUpdate(this));
        Assert.True(contract.TryRegisterFixedUpdate(this));
        Assert.False(contract.TryRegisterFixedUpdate(this));
        FixedStep();
        Assert.True(contract.TryDeregisterFixedUpdate(this));
        FixedStep();
        // The step while registered reaches this handler; the step after deregistering does not.
        Assert.Equal(1, m_FixedUpdates);
    }
}
