/*
 * Trigger subclass with no members of its own; it behaves exactly like Trigger.
 */
using UnityEngine;
using UnityEngine.Events;

public class TriggerAnimation : Trigger {
}
