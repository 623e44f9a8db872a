using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// On/off state shared by Triggers, Interactables and scripts. A change sent with sendInfo is passed
/// on to its registered Triggers at once; every change acts on the targets in the next Update, once
/// the Trigger has named the object that set it off.
/// </summary>
public class Switch : MonoBehaviour
{
    /// <summary>
    /// A platform runs while on and stops while off; a waypoint index of 0 or more sends it to that
    /// waypoint instead.
    /// </summary>
    [System.Serializable]
    public class PlatformTarget
    {
        public MovementSystem platform;
        public int onWaypoint = -1;
        public int offWaypoint = -1;
    }

    public bool isActive;
    public PlatformTarget[] platforms = new PlatformTarget[0];
    public GameObject[] activeWhenOn = new GameObject[0];
    public GameObject[] activeWhenOff = new GameObject[0];
    public Animator[] animators = new Animator[0];
    public string animatorBool = "Enabled";
    public Spawner spawner;
    public EffectTrigger effectTrigger;
    public string onEffect = "";
    public string offEffect = "";
    public UnityEvent onTurnOn = new UnityEvent();
    public UnityEvent onTurnOff = new UnityEvent();

    private List<Trigger> triggers = new List<Trigger>();
    private GameObject activateObject;
    private bool sendPending;

    public bool GetActiveStatus()
    {
        return isActive;
    }

    public void FlipCurrentState()
    {
        SetState(!isActive, true);
    }

    public void TurnOn(bool sendInfo)
    {
        SetState(true, sendInfo);
    }

    public void TurnOff(bool sendInfo)
    {
        SetState(false, sendInfo);
    }

    public void AddTriggerToList(Trigger trigger)
    {
        if (!triggers.Contains(trigger))
            triggers.Add(trigger);
    }

    public void SetActivateObject(GameObject activator)
    {
        activateObject = activator;
    }

    private void SetState(bool on, bool sendInfo)
    {
        isActive = on;
        sendPending = true;
        if (!sendInfo)
            return;
        triggers.RemoveAll(t => t == null);
        foreach (Trigger trigger in triggers)
        {
            if (on)
                trigger.TurnOn(false, false);
            else
                trigger.TurnOff(false, false);
        }
    }

    private void Update()
    {
        if (!sendPending)
            return;
        sendPending = false;

        foreach (PlatformTarget target in platforms)
        {
            int waypoint = isActive ? target.onWaypoint : target.offWaypoint;
            if (waypoint >= 0)
                target.platform.SetTarTime(target.platform.CalculateTimeAtIndex(waypoint), this);
            else if (isActive)
                target.platform.Move(this);
            else
                target.platform.Stop(this);
        }
        foreach (GameObject obj in activeWhenOn)
            obj.SetActive(isActive);
        foreach (GameObject obj in activeWhenOff)
            obj.SetActive(!isActive);
        foreach (Animator anim in animators)
            anim.SetBool(animatorBool, isActive);
        if (spawner != null && isActive)
            spawner.Spawn();
        if (effectTrigger != null)
            effectTrigger.PlayEffect(isActive ? onEffect : offEffect, activateObject);

        if (isActive)
            onTurnOn.Invoke();
        else
            onTurnOff.Invoke();
    }
}
