/*
 * Drives a vehicle with its wheel colliders. Its torque is cleared at start, set to speed when
 * play starts, and braked to a stop in the Manager's finish trigger. Restart freezes the body
 * briefly and returns it to StartPosition with zero rotation.
 */
using System.Collections;
using UnityEngine;

public class Vehicle : MonoBehaviour
{
    public int speed;
    public bool isArrived;
    public Rigidbody rg;
    public Vector3 StartPosition;
    public WheelCollider[] WC;

    void Start()
    {
        foreach (WheelCollider wc in WC)
        {
            wc.brakeTorque = 0;
            wc.motorTorque = 0;
        }
    }

    public void StartPlay()
    {
        foreach (WheelCollider wc in WC)
        {
            wc.brakeTorque = 0;
            // Resetting brakeTorque here also clears the brake left on by the finish trigger,
            // because Restart only clears motorTorque.
            wc.motorTorque = speed;
        }
    }

    public IEnumerator Restart()
    {
        rg.isKinematic = true;
        foreach (WheelCollider wc in WC)
        {
            wc.motorTorque = 0;
        }
        transform.position = StartPosition;
        transform.eulerAngles = Vector3.zero;
        yield return new WaitForSeconds(.1f);
        rg.isKinematic = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Manager"))
        {
            foreach(WheelCollider wc in WC)
            {
                // A brake torque of 10000 with the motor off stops the vehicle once it reaches the
                // finish trigger.
                wc.brakeTorque = 10000;
                wc.motorTorque = 0;
            }
        }
    }
}
