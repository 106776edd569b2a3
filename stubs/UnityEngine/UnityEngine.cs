// A plain stand-in for the Unity engine: called members only, no physics.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class SerializeField : Attribute
{
}

public struct Vector3(float inX, float inY, float inZ)
{
    public float x = inX;
    public float y = inY;
    public float z = inZ;

    public static Vector3 forward => new Vector3(0f, 0f, 1f);

    /// <summary>
    /// A zero vector gives NaN components in this stub, whereas Unity returns the zero vector.
    /// </summary>
    public Vector3 normalized => this * (1f / (float)Math.Sqrt(Dot(this, this)));

    public static float Dot(Vector3 inA, Vector3 inB) => inA.x * inB.x + inA.y * inB.y + inA.z * inB.z;

    public static Vector3 ProjectOnPlane(Vector3 inVector, Vector3 inNormal) => inVector - inNormal * (Dot(inVector, inNormal) / Dot(inNormal, inNormal));

    public static Vector3 operator +(Vector3 inA, Vector3 inB) => new Vector3(inA.x + inB.x, inA.y + inB.y, inA.z + inB.z);

    public static Vector3 operator -(Vector3 inA, Vector3 inB) => new Vector3(inA.x - inB.x, inA.y - inB.y, inA.z - inB.z);

    public static Vector3 operator *(Vector3 inA, float inScale) => new Vector3(inA.x * inScale, inA.y * inScale, inA.z * inScale);

    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public class Object
{
    private bool m_Destroyed;

    /// <summary>
    /// This takes effect at once and drops a component from its object's list; Unity defers the
    /// actual destruction until the end of the current frame.
    /// </summary>
    public static void Destroy(Object inObject)
    {
        inObject.m_Destroyed = true;
        (inObject as Component)?.gameObject.m_Components.Remove((Component)inObject);
    }

    public static implicit operator bool(Object inObject) => inObject != null && !inObject.m_Destroyed;
}

public class GameObject : Object
{
    public readonly Transform transform = new Transform();

    public bool activeInHierarchy = true;

    internal List<Component> m_Components = new List<Component>();

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        m_Components.Add(component);
        return component;
    }

    public T GetComponent<T>() => m_Components.OfType<T>().FirstOrDefault();

    public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();

    public void SendMessage(string inMethodName, object inValue)
    {
        // A copy: the message may add or destroy components.
        foreach (var component in m_Components.ToArray())
        {
            var method = component.GetType().GetMethod(inMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { inValue });
        }
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }

    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class MonoBehaviour : Component
{
}

public class Rigidbody : Component
{
}

public class Transform
{
    public Vector3 position;

    /// <summary>
    /// This stub only adds the position, unlike Unity, which also applies rotation, scale and
    /// parents.
    /// </summary>
    public Vector3 TransformPoint(Vector3 inPoint) => position + inPoint;

    public Vector3 InverseTransformPoint(Vector3 inPoint) => inPoint - position;

    /// <summary>
    /// Returns the direction unchanged here; Unity rotates it by the transform's rotation.
    /// </summary>
    public Vector3 TransformDirection(Vector3 inDirection) => inDirection;
}

public abstract class Collider : Component
{
    public bool isTrigger;

    public Rigidbody attachedRigidbody => GetComponent<Rigidbody>();

    public abstract Vector3 ClosestPoint(Vector3 inPosition);
}

// An axis-aligned box centred on its transform.
public class BoxCollider : Collider
{
    public Vector3 size;

    public override Vector3 ClosestPoint(Vector3 inPosition)
    {
        var offset = inPosition - transform.position;
        return transform.position + new Vector3(Clamp(offset.x, size.x), Clamp(offset.y, size.y), Clamp(offset.z, size.z));
    }

    private static float Clamp(float inOffset, float inSize) => Math.Clamp(inOffset, -inSize / 2f, inSize / 2f);
}

public enum ConfigurableJointMotion
{
    Locked,
    Limited
}

public struct SoftJointLimit
{
    public float limit;
    public float bounciness;
    public float contactDistance;
}

public struct SoftJointLimitSpring
{
    public float spring;
    public float damper;
}

public class ConfigurableJoint : Component
{
    public bool autoConfigureConnectedAnchor = true;
    public bool configuredInWorldSpace;
    public Rigidbody connectedBody;
    public ConfigurableJointMotion xMotion;
    public SoftJointLimit linearLimit;
    public SoftJointLimitSpring linearLimitSpring;
    public Vector3 anchor;
    public Vector3 axis;
    public Vector3 secondaryAxis;
    public Vector3 connectedAnchor;
}
