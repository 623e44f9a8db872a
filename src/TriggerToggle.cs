/*
 * Trigger subclass without added members or overrides of any kind.
 */
using UnityEngine;

public class TriggerToggle : Trigger {
}
