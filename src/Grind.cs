/*
 * Lets an object slide freely while it overlaps this trigger. On entry its rotation is frozen and
 * its friction and drag values are saved. On every physics step inside the trigger they are forced
 * to zero. On exit the saved values are written back. The saved values sit in single fields, so
 * with several overlapping objects they hold the last one that entered.
 */
using UnityEngine;

public class Grind : ModTool.Interface.ModBehaviour {
    float friction;
    float angDrag;
    float drag;

    private void OnTriggerEnter(Collider other) {
        other.gameObject.GetComponentInChildren<Rigidbody>().freezeRotation = true;
        // These are read before OnTriggerStay zeroes them, so exit can restore the real values.
        friction = other.gameObject.GetComponent<Collider>().material.dynamicFriction;
        angDrag = other.gameObject.GetComponent<Rigidbody>().angularDrag;
        drag = other.gameObject.GetComponent<Rigidbody>().drag;

        Debug.Log("Entered a grind");
    }

    private void OnTriggerStay(Collider other) {
        // Runs on each physics step while inside, so anything that changes these values meanwhile
        // is overwritten.
        other.gameObject.GetComponent<Collider>().material.dynamicFriction = 0;
        other.gameObject.GetComponent<Rigidbody>().angularDrag = 0;
        other.gameObject.GetComponent<Rigidbody>().drag = 0;
    }

    private void OnTriggerExit(Collider other) {
        // Rotation is taken from the first Rigidbody in children, while drag comes from the
        // object's own one.
        other.gameObject.GetComponentInChildren<Rigidbody>().freezeRotation = false;
        //Important stuff for grinding
        other.gameObject.GetComponent<Collider>().material.dynamicFriction = friction;
        other.gameObject.GetComponent<Rigidbody>().drag = drag;
        other.gameObject.GetComponent<Rigidbody>().angularDrag = angDrag;

        Debug.Log("Exited from grind");
    }
}
