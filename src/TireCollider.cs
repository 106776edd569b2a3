/*
 * Pushes a wheel's rim out of whatever it overlaps by giving each overlapping solid collider its
 * own spring-limited ConfigurableJoint on the tire's rigidbody. Trigger enter creates and places
 * the joint. A fixed-update callback is registered while contacts exist and re-aims every joint at
 * the current closest point each physics step. Trigger exit, a vanished collider or disabling
 * destroys the matching joints, and the contact list is the shared state all these paths read and
 * prune.
 */
using UnityEngine;
using UpdateDispatching;
using System.Collections.Generic;

namespace Wheel
{
    public class TireCollider : MonoBehaviour, IFixedUpdateHandler
    {
        [SerializeField]
        private Transform m_WheelTransform;

        [SerializeField]
        private Collider m_TireTrigger;

        [SerializeField]
        private float m_Radius = 0.5f;

        [SerializeField]
        private float m_ContactDistance = 0.01f;

        /// <summary>
        /// Spring, damper, contact distance and bounciness are copied into each joint only when it
        /// is created, so editing them later leaves existing joints unchanged.
        /// </summary>
        [SerializeField]
        private float m_Spring = 10000f;

        [SerializeField]
        private float m_Damper = 100f;

        [SerializeField]
        private float m_Bounciness;

        /// <summary>
        /// Rotation axis in wheel-local space; contact points are flattened onto the plane normal
        /// to it, so each joint axis stays perpendicular to the axle.
        /// </summary>
        [SerializeField]
        private Vector3 m_Axis = Vector3.forward;

        [System.NonSerialized]
        private UpdateContract m_UpdateContract;

        private List<Contact> m_Contacts = new List<Contact>();

        private void OnValidate()
        {
            // The collider on this object becomes the tire trigger and is forced into trigger mode
            // so overlaps raise trigger events.
            m_TireTrigger = GetComponent<Collider>();
            m_TireTrigger.isTrigger = true;
        }

        private void OnDisable()
        {
            for (int i = 0, icount = m_Contacts.Count; i < icount; i++)
            {
                if (m_Contacts[i].Joint)
                {
                    Destroy(m_Contacts[i].Joint);
                }
            }
            m_Contacts.Clear();
            m_UpdateContract.TryDeregisterFixedUpdate(this);
        }

        private void OnTriggerEnter(Collider inCollider)
        {
            if (inCollider.isTrigger)
            {
                return;
            }
            // The joint goes on the tire trigger's rigidbody, so that trigger must be attached to
            // one; a collider without a rigidbody leaves connectedBody null, which joins the wheel
            // to the world.
            var newJoint = m_TireTrigger.attachedRigidbody.gameObject.AddComponent<ConfigurableJoint>();
            // UpdateContact sets the anchors by hand, and world-space configuration is why it
            // converts the axes with TransformDirection.
            newJoint.autoConfigureConnectedAnchor = false;
            newJoint.configuredInWorldSpace = true;
            newJoint.connectedBody = inCollider.attachedRigidbody;
            // Only X, later aimed along the contact direction, is limited; UpdateContact offsets
            // the anchors by the 40 limit so the spring engages at the rim.
            newJoint.xMotion = ConfigurableJointMotion.Limited;
            newJoint.linearLimit = new SoftJointLimit
            {
                limit = 40f,
                contactDistance = m_ContactDistance,
                bounciness = m_Bounciness
            };
            newJoint.linearLimitSpring = new SoftJointLimitSpring
            {
                spring = m_Spring,
                damper = m_Damper
            };
            UpdateContact(inCollider, newJoint);
            m_Contacts.Add(new Contact
            {
                Collider = inCollider,
                Joint = newJoint
            });
            // Fixed updates are registered only when the first contact arrives.
            // OnTriggerExit deregisters them once the last contact leaves.
            if (m_Contacts.Count == 1)
            {
                m_UpdateContract.TryRegisterFixedUpdate(this);
            }
        }

        private void OnTriggerExit(Collider inCollider)
        {
            if (inCollider.isTrigger)
            {
                return;
            }
            // Casting to object compares references and bypasses Unity's overloaded equality, so a
            // destroyed collider still matches its entry.
            var index = m_Contacts.FindIndex((Contact c) => (object)inCollider == (object)c.Collider);
            if (index != -1)
            {
                Destroy(m_Contacts[index].Joint);
                m_Contacts.RemoveAt(index);
            }
            // Checked even when no entry matched, so an unmatched exit with an empty list still
            // deregisters.
            if (m_Contacts.Count == 0)
            {
                m_UpdateContract.TryDeregisterFixedUpdate(this);
            }
        }

        private void UpdateContact(Collider inCollider, ConfigurableJoint inJoint)
        {
            var rigidbodyTransform = m_TireTrigger.attachedRigidbody.transform;
            // Closest surface point to the wheel centre, in wheel space; if the centre lies inside
            // the collider this is the centre itself and the direction normalizes to zero.
            var closestPoint = m_WheelTransform.InverseTransformPoint(inCollider.ClosestPoint(m_WheelTransform.position));
            closestPoint = Vector3.ProjectOnPlane(closestPoint, m_Axis);
            var dirNormalized = closestPoint.normalized;
            var closestPointWheelSpace = dirNormalized * m_Radius;
            // The connected anchor sits one limit behind the contact point, back along the direction
            // from the object toward the wheel centre, so the limit is reached as the rim touches.
            var positionToAnchor = m_WheelTransform.TransformPoint(closestPoint - dirNormalized * inJoint.linearLimit.limit);

            // Worked example: with radius 0.5 and the closest point 0.45 out, the anchors are 0.5
            // − 0.45 + 40 = 40.05 apart, exceeding the limit by 0.05 so the spring pushes; at 0.6
            // out they are 39.9 apart and nothing pushes.
            inJoint.anchor = rigidbodyTransform.InverseTransformPoint(m_WheelTransform.TransformPoint(closestPointWheelSpace));
            inJoint.axis = m_WheelTransform.TransformDirection(dirNormalized);
            inJoint.secondaryAxis = m_WheelTransform.TransformDirection(m_Axis);
            inJoint.connectedAnchor = (object)inCollider.attachedRigidbody == null ?
                                        positionToAnchor :
                                        inCollider.attachedRigidbody.transform.InverseTransformPoint(positionToAnchor);
        }

        void IFixedUpdateHandler.OnFixedUpdate()
        {
            // Iterating backwards lets RemoveAt drop an entry without skipping the next one.
            for (int i = m_Contacts.Count - 1; i >= 0; i--)
            {
                // A destroyed or deactivated collider sends no trigger exit.
                if (!m_Contacts[i].Collider || !m_Contacts[i].Collider.gameObject.activeInHierarchy)
                {
                    Destroy(m_Contacts[i].Joint);
                    m_Contacts.RemoveAt(i);
                    continue;
                }
                UpdateContact(m_Contacts[i].Collider, m_Contacts[i].Joint);
            }
        }

        private struct Contact
        {
            public Collider Collider;
            public ConfigurableJoint Joint;

            public override int GetHashCode()
            {
                return Collider.GetHashCode();
            }
        }
    }
}
