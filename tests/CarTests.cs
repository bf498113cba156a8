/*
 * Drives a CarScene frame by frame with the same name=value lines its Step reads, then checks what
 * the car scripts wrote into colliders, lights, sounds, particles, wheel transforms and
 * Engine.Clones. Each test builds its own scene, and the CarScene constructor calls
 * Engine.NewScene, so the static Time, Input and Clones start empty. Start and Update both run in
 * the first stepped frame. Keys count as held only in the line that lists them, so a following
 * line without them is a key release.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// One class, so that the tests run one at a time: the engine's frame state is static, as in Unity.
public class CarTests {
    /// <summary>
    /// Steps each line in order as one frame, so later lines see the state left by earlier ones.
    /// </summary>
    static CarScene Run(params string[] frames) {
        var scene = new CarScene();
        foreach (string frame in frames) scene.Step(frame);
        return scene;
    }

    static Color BrakeLight(CarScene scene) => scene.Car.RedLight1.renderer.material.color;
    static Color ReverseLight(CarScene scene) => scene.Car.BackwardLight1.renderer.material.color;

    [Fact]
    public void StartLowersOnlyTheCentreOfMass() {
        Vector3 centre = Run("").Body.centerOfMass;
        // CarScene sets the centre to (0.1, 0.5, 0.2), so one frame must move only y, from 0.5 to
        // -1.5.
        Assert.Equal((0.1f, -1.5f, 0.2f), (centre.x, centre.y, centre.z));
    }

    [Fact]
    public void SpeedometerTruncatesAndDragGrowsWithVelocity() {
        CarScene scene = Run("velocity=25");
        Assert.Equal(62, CarEngine.speed);
        Assert.Equal(0.1f, scene.Body.drag, 5);
    }

    [Theory]
    [InlineData(0, 3500, 3500, 1)]
    [InlineData(0, 4000, 4000, 2)]
    [InlineData(2, 1200, 840, 0)]
    [InlineData(2, 1300, 910, 1)]
    [InlineData(1, 0, 0, 1)]
    public void GearsShiftByTheFrontLeftWheel(int gear, float rpm, float engineRpm, int expectedGear) {
        // Built directly rather than through Run so the starting gear is set before the first
        // frame.
        var scene = new CarScene();
        scene.Car.CurrentGear = gear;
        scene.Step($"vertical=0.5 rpm={rpm}");
        // The expected engine figures equal the wheel rpm times GearRatio of the starting gear:
        // 1200 × 0.7 = 840 and 1300 × 0.7 = 910 in gear 2.
        Assert.Equal(engineRpm, scene.Car.EngineRPM, 2);
        Assert.Equal(expectedGear, scene.Car.CurrentGear);
        // With vertical = 0.5 the expected torque is half of 600 divided by the ratio of the
        // resulting gear: gear 1 gives 600 / 0.8 × 0.5 = 375.
        Assert.Equal(600 / scene.Car.GearRatio[expectedGear] * 0.5f, scene.Colliders[0].motorTorque, 3);
        Assert.Equal(scene.Colliders[0].motorTorque, scene.Colliders[1].motorTorque);
    }

    [Theory]
    [InlineData(4, 29.2f)]
    [InlineData(10, 13)]
    [InlineData(30, 9)]
    public void SteeringNarrowsWithSpeed(float velocity, float angle) {
        CarScene scene = Run($"horizontal=-0.5 velocity={velocity}");
        // Horizontal is -0.5, so the expected angle is half the listed one and negated: velocity 4
        // gives -14.6.
        Assert.Equal(-angle / 2, scene.Colliders[0].steerAngle, 4);
        Assert.Equal(-angle / 2, scene.Colliders[1].steerAngle, 4);
        Assert.Equal(-angle / 2, scene.Car.LightCollider.steerAngle, 4);
    }

    [Fact]
    public void EngineSoundFollowsRpmAndVolumeSkipsValuesAbove085() {
        CarScene scene = Run("rpm=2500");
        AudioSource engine = scene.Body.audio;
        Assert.Equal(0.7f, engine.volume, 4);
        Assert.Equal(1.3333f, engine.pitch, 3);
        scene.Step("rpm=1000");
        Assert.Equal(0.7f, engine.volume, 4);
        Assert.Equal(1.3333f, engine.pitch, 3);
        scene.Step("rpm=3000");
        Assert.Equal(0.5f, engine.volume, 4);
    }

    [Fact]
    public void ReversingFastBrakesTheRearAndLightsTheReverseLights() {
        // The second line holds no keys, so s is released in that frame.
        CarScene scene = Run("keys=s", "velocity=12 rpm=-300");
        Assert.Equal(30, scene.Colliders[2].brakeTorque);
        Assert.Equal(30, scene.Colliders[3].brakeTorque);
        Assert.Equal(-190, scene.Car.EngineRPM);
        Assert.Equal(Color.white, ReverseLight(scene));
        Assert.Equal(scene.Car.reddark, BrakeLight(scene));
        scene.Step("velocity=8 rpm=-300");
        Assert.Equal(0, scene.Colliders[2].brakeTorque);
        Assert.Equal(-300, scene.Car.EngineRPM);
    }

    [Theory]
    [InlineData(-300, -1.5f, true)]
    [InlineData(0, -1.5f, false)]
    [InlineData(-300, -0.5f, false)]
    public void ReverseLightsKeepTheirStateBetweenMinus2AndMinus1(float rpm, float then, bool white) {
        // Two frames, so the second frame's rpm is judged against the light state the first frame
        // left: only -300 followed by -1.5 keeps the light white.
        CarScene scene = Run($"rpm={rpm}", $"rpm={then}");
        Assert.Equal(white ? Color.white : Color.black, ReverseLight(scene));
    }

    [Fact]
    public void HandbrakeHoldsTheFrontWheels() {
        CarScene scene = Run("keys=s");
        Assert.All(scene.Colliders.Take(2), c => Assert.Equal(12, c.brakeTorque));
        Assert.Equal(scene.Car.redbright, BrakeLight(scene));
        // An empty line releases s, so Input.GetKeyUp("s") is true in this frame.
        scene.Step("");
        Assert.All(scene.Colliders.Take(2), c => Assert.Equal(5, c.brakeTorque));
        Assert.Equal(scene.Car.reddark, BrakeLight(scene));
    }

    [Theory]
    [InlineData(4, 200)]
    [InlineData(10, 0)]
    public void DriftLocksTheRearOnlyBelowSpeed15(float velocity, float rearBrake) {
        CarScene scene = Run($"keys=space velocity={velocity}");
        Assert.Equal(rearBrake, scene.Colliders[3].brakeTorque);
        Assert.Equal(new float[] { 1000, 1000, 5, 5 }, scene.Colliders.Select(c => c.sidewaysFriction.extremumValue));
        // No keys in this line, so space is released here.
        scene.Step($"velocity={velocity}");
        Assert.Equal(0, scene.Colliders[2].brakeTorque);
        Assert.All(scene.Colliders, c => Assert.Equal(20000, c.sidewaysFriction.extremumValue));
    }

    [Fact]
    public void SmokeTurnsGreyTwoSecondsAfterWOrOnRelease() {
        // Time.time is 1 after the first frame and 2.5 after the second.
        CarScene scene = Run("keys=w dt=1", "keys=w dt=1.5");
        Material smoke = scene.Car.Smoke1.renderer.material;
        Assert.Equal(scene.Car.SMwhite, smoke.GetColor("_TintColor"));
        Assert.Equal(2.5f, scene.Car.Smoke1p.startSize);
        // Time.time reaches 3 here, the first frame at least two seconds after w was first held at
        // time 1.
        scene.Step("keys=w dt=0.5");
        Assert.Equal(scene.Car.SMgrey, smoke.GetColor("_TintColor"));
        Assert.Equal(2.5f, scene.Car.Smoke1p.startSize);
        scene.Step("");
        Assert.Equal(1, scene.Car.Smoke1p.startSize);
        // A fresh scene where w is released in the second frame, well before two seconds have
        // passed.
        scene = Run("keys=w", "");
        Assert.Equal(scene.Car.SMgrey, scene.Car.Smoke1.renderer.material.GetColor("_TintColor"));
    }

    [Theory]
    [InlineData(40, 1000)]
    [InlineData(30, 2000)]
    [InlineData(20, 2500)]
    [InlineData(4, 5500)]
    public void SuspensionSoftensWithSpeed(float velocity, float spring) {
        Assert.All(Run($"velocity={velocity}").Colliders, c => Assert.Equal(spring, c.suspensionSpring.spring));
    }

    [Fact]
    public void HornPlaysOnH() {
        Assert.False(Run("").Car.horn.isPlaying);
        Assert.True(Run("keys=h").Car.horn.isPlaying);
    }

    [Theory]
    [InlineData(0, 0.4f)]
    [InlineData(0.5f, 0.8f)]
    public void WheelSitsOnTheGroundOrHangsInTheAir(float height, float y) {
        Vector3 wheel = Run($"height={height}").Wheels[0].transform.position;
        Assert.Equal(-0.8f, wheel.x, 4);
        // On the ground 0.4 equals the collider radius above the hit at y = 0; lifted by 0.5 the
        // collider sits at 1.0, and 0.8 is 1.0 minus suspensionDistance 0.2.
        Assert.Equal(y, wheel.y, 4);
        Assert.Equal(1.3f, wheel.z, 4);
    }

    [Fact]
    public void WheelSpinsByRpmAndTurnsWithTheSteering() {
        Quaternion rotation = Run("rpm=100 dt=0.5", "rpm=100 horizontal=1 velocity=4").Wheels[0].transform.rotation;
        // 29.2 is the full steering angle that SteeringNarrowsWithSpeed expects at velocity 4,
        // here reached with horizontal = 1.
        Quaternion expected = Quaternion.Euler(300, 29.2f, 0);
        Assert.Equal(expected.x, rotation.x, 4);
        Assert.Equal(expected.y, rotation.y, 4);
        Assert.Equal(expected.z, rotation.z, 4);
        Assert.Equal(expected.w, rotation.w, 4);
    }

    [Theory]
    [InlineData(-1.5f, 4)]
    [InlineData(1, 0)]
    public void SkidMarksSpawnAtTheGroundHitWhileSlipping(float slip, int marks) {
        Run($"slip={slip}");
        // Clones is cleared by the scene's NewScene, so the count covers only this frame: one mark
        // per wheel, four in all.
        Assert.Equal(marks, Engine.Clones.Count);
        if (marks == 0) return;
        Vector3 mark = Engine.Clones[0].transform.position;
        // The first mark comes from the front-left collider, whose ground hit CarScene sets to
        // (-0.8, 0, 1.3).
        Assert.Equal((-0.8f, 0f, 1.3f), (mark.x, mark.y, mark.z));
    }

    [Fact]
    public void NoSkidMarkWithoutAPrefab() {
        var scene = new CarScene();
        scene.Wheels[0].SlipPrefab = null;
        scene.Step("slip=2");
        // Only the front-left wheel lost its prefab, so the other three wheels still leave one
        // mark each.
        Assert.Equal(3, Engine.Clones.Count);
    }
}
