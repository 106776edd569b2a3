using System;
using System.Reflection;
using UnityEngine;
using UpdateDispatching;
using Wheel;

/// <summary>
/// Plays the engine's part for a TireCollider.
/// </summary>
public static class Program
{
    public static void Main()
    {
        var car = MakeCar();
        var ground = MakeGround();
        car.SendMessage("OnTriggerEnter", ground);
        Print(car);
        // The wheel rolls and sinks; the next physics step re-aims the joint.
        car.transform.position = new Vector3(1f, 0.4f, 0f);
        FixedStep();
        Print(car);
        car.SendMessage("OnTriggerExit", ground);
        car.SendMessage("OnDisable", null);
        Print(car);
    }

    // m_WheelTransform is filled as the engine's serializer would.
    public static GameObject MakeCar()
    {
        var car = new GameObject();
        car.transform.position = new Vector3(0f, 0.45f, 0f);
        car.AddComponent<Rigidbody>();
        car.AddComponent<BoxCollider>();
        var tire = car.AddComponent<TireCollider>();
        typeof(TireCollider).GetField("m_WheelTransform", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(tire, car.transform);
        car.SendMessage("OnValidate", null);
        return car;
    }

    // A 10 x 1 x 10 box whose top is at 0.
    public static BoxCollider MakeGround()
    {
        var ground = new GameObject().AddComponent<BoxCollider>();
        ground.size = new Vector3(10f, 1f, 10f);
        ground.transform.position = new Vector3(0f, -0.5f, 0f);
        return ground;
    }

    public static void FixedStep()
    {
        UpdateDispatcher.Instance.gameObject.SendMessage("FixedUpdate", null);
    }

    private static void Print(GameObject inCar)
    {
        var joint = inCar.GetComponent<ConfigurableJoint>();
        Console.WriteLine(joint ? $"anchor {joint.anchor}, axis {joint.axis}, connectedAnchor {joint.connectedAnchor}" : "no joint");
    }
}
