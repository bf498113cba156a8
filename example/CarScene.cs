// The start: it does the engine's part. It builds the car scene in code with the real scripts, holding
// the values that a Unity scene's inspector would, then runs one frame for each line typed on standard
// input and prints what the scripts computed. UnityEngine here is the stand-in in stubs/.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class CarScene {
    public readonly Rigidbody Body;
    public readonly CarEngine Car;
    public readonly WheelCollider[] Colliders = new WheelCollider[4]; // front left, front right, back left, back right
    public readonly WheelFollower[] Wheels = new WheelFollower[4];
    readonly Vector3[] places = {
        new Vector3(-0.8f, 0.5f, 1.3f), new Vector3(0.8f, 0.5f, 1.3f), new Vector3(-0.8f, 0.5f, -1.3f), new Vector3(0.8f, 0.5f, -1.3f)
    };

    public CarScene() {
        Engine.NewScene();
        var car = new GameObject();
        Body = car.AddComponent<Rigidbody>();
        Body.centerOfMass = new Vector3(0.1f, 0.5f, 0.2f);
        car.AddComponent<AudioSource>().volume = 0.5f;
        Car = car.AddComponent<CarEngine>();
        var slipMark = new GameObject();
        for (int i = 0; i < 4; i++) {
            Colliders[i] = Collider(places[i]);
            Wheels[i] = new GameObject().AddComponent<WheelFollower>();
            Wheels[i].CorrespondingCollider = Colliders[i];
            Wheels[i].SlipPrefab = slipMark;
        }
        Car.FrontLeftWheel = Colliders[0];
        Car.FrontRightWheel = Colliders[1];
        Car.BackLeftWheel = Colliders[2];
        Car.BackRightWheel = Colliders[3];
        Car.LightCollider = Collider(new Vector3(0, 0.5f, 2));
        Car.GearRatio = new[] { 1f, 0.8f, 0.7f };
        Car.RedLight1 = Lamp();
        Car.RedLight2 = Lamp();
        Car.BackwardLight1 = Lamp();
        Car.BackwardLight2 = Lamp();
        Car.redbright = new Color(1, 0, 0);
        Car.reddark = new Color(0.4f, 0, 0);
        Car.horn = new GameObject().AddComponent<AudioSource>();
        Car.Smoke1 = Lamp();
        Car.Smoke1p = Car.Smoke1.AddComponent<ParticleSystem>();
        Car.Smoke1p.startSize = 1;
        Car.SMwhite = new Color(1, 1, 1, 0.5f);
        Car.SMgrey = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    }

    static WheelCollider Collider(Vector3 place) {
        var collider = new GameObject().AddComponent<WheelCollider>();
        collider.transform.position = place;
        collider.radius = 0.4f;
        collider.suspensionDistance = 0.2f;
        return collider;
    }

    static GameObject Lamp() {
        var lamp = new GameObject();
        lamp.AddComponent<Renderer>();
        return lamp;
    }

    // One frame of words name=value: keys (w, s, h, space held), vertical, horizontal, velocity (m/s),
    // rpm and slip of every wheel, height the car is lifted by, dt (seconds, 0.02 when left out).
    public void Step(string line) {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(word => word.Split('=')).ToDictionary(w => w[0], w => w[1]);
        float Value(string name, float otherwise = 0) =>
            words.TryGetValue(name, out string value) ? float.Parse(value, CultureInfo.InvariantCulture) : otherwise;
        Input.Axes["Vertical"] = Value("vertical");
        Input.Axes["Horizontal"] = Value("horizontal");
        Body.velocity = new Vector3(0, 0, Value("velocity"));
        float rpm = Value("rpm"), height = Value("height"), slip = Value("slip");
        for (int i = 0; i < 4; i++) {
            Colliders[i].rpm = rpm;
            Colliders[i].transform.position = places[i] + new Vector3(0, height, 0);
            Colliders[i].groundHit = new WheelHit { point = new Vector3(places[i].x, 0, places[i].z), sidewaysSlip = slip };
        }
        Engine.Frame(Value("dt", 0.02f), words.TryGetValue("keys", out string keys) ? keys.Split(',') : new string[0]);
    }

    // Front and back figures are those of the left wheels.
    public string State() {
        WheelCollider front = Colliders[0], back = Colliders[2];
        AudioSource engine = Body.audio;
        return $"speed={CarEngine.speed} drag={Body.drag} rpm={Car.EngineRPM} gear={Car.CurrentGear} torque={front.motorTorque}"
            + $" steer={front.steerAngle} light={Car.LightCollider.steerAngle} brake={front.brakeTorque}/{back.brakeTorque}"
            + $" spring={front.suspensionSpring.spring}/{back.suspensionSpring.spring}"
            + $" extremum={front.sidewaysFriction.extremumValue}/{back.sidewaysFriction.extremumValue}"
            + $" brakelight={Car.RedLight1.renderer.material.color} reverselight={Car.BackwardLight1.renderer.material.color}"
            + $" smoke={Car.Smoke1.renderer.material.GetColor("_TintColor")} size={Car.Smoke1p.startSize}"
            + $" volume={engine.volume} pitch={engine.pitch} horn={Car.horn.isPlaying}"
            + $" wheel={Wheels[0].transform.position} rotation={Wheels[0].transform.rotation} marks={Engine.Clones.Count}";
    }

    public static void Main() {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var scene = new CarScene();
        string line;
        for (int frame = 1; (line = Console.ReadLine()) != null; frame++) {
            scene.Step(line);
            if (frame == 1) Console.WriteLine($"centerOfMass={scene.Body.centerOfMass}");
            Console.WriteLine(scene.State());
        }
    }
}
