using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WNetriumMission : MonoBehaviour
{
    // Is this mission locked?
    public bool locked;

    // Is this mission cleared?
    public bool cleared;

    // The price of getting this mission.
    public int price;

    // Which other missions does this rely on?
    public WNetriumMission[] require;

    // How much the player gets for clearing this mission.
    public int clearPoints;

    // Does the mission launch by default?
    public bool launchAtStart;

    // Does the mission set a race?
    public WRace race;

    // Parent reference
    public WNetriumAdventure adventure;

    // Marks the mission's location.
    public GameObject marker;

    // Trigger to launch mission.
    public Collider startTrigger;

    // List of triggers to hit.
    public List<WObjectiveTrigger> triggers;

    // List of spots to spray.
    public List<WGraffitiSpot> spots;

    // List of sprayables to spray.
    public List<WSprayable> sprayables;

    // List of props to spawn with mission.
    public List<GameObject> props;

    // List of props to disable during the mission.
    public List<GameObject> disableDuring;

    // List of props to disable on clear.
    public List<GameObject> disableOnClear;

    // Clear after completing any step.
    public bool any;

    // Mission won if...
    public WNetriumMissionConditions winIf;

    // Mission failed if...
    public WNetriumMissionFailureConditions failIf;

    // Title of mission for the in-game menu.
    public string title;

    // Final descriptiton of mission in-game.
    [TextArea]
    public string flavourText;

    // Dialogue sequence.
    public WDialogueSequence dialogue;

    // End dialogue.
    public WDialogueSequence endDialogue;

    // All used triggers.
    public List<WObjectiveTrigger> remainingTriggers;

    // All remaining spots.
    public List<WGraffitiSpot> remainingSpots;

    // All remaining objectives.
    public List<Transform> remainingObjectives;

    public string onClear;

    public virtual void Init()
    {
        // Disable all triggers and spots.
        foreach (WGraffitiSpot g in spots)
        {
            g.gameObject.SetActive(false);
        }
        foreach (WObjectiveTrigger t in triggers)
        {
            t.Enable(false);
        }

        // Disable props.
        foreach (GameObject p in props)
        {
            p.SetActive(false);
        }

        InitObjectives();
    }

    public void InitObjectives()
    {
        // These are fresh copies, so removing completed objectives leaves the configured lists
        // untouched.
        remainingSpots          = new List<WGraffitiSpot>(spots);
        remainingTriggers       = new List<WObjectiveTrigger>(triggers);

        // The order is triggers, then spots, then sprayables, and the arrow starts at the first
        // entry.
        remainingObjectives     = new List<Transform>();
        foreach (WObjectiveTrigger t in triggers) { remainingObjectives.Add(t.transform); }
        foreach (WGraffitiSpot g in spots) { remainingObjectives.Add(g.transform); }
        foreach (WSprayable s in sprayables) { remainingObjectives.Add(s.transform); }
    
        // Activate all remaining objectives.
        foreach (WObjectiveTrigger t in remainingTriggers)
        {
            t.gameObject.SetActive(true);
        }
    }

    public virtual void Launch()
    {
        // Stop the player.
        if (dialogue)
        {
            // A mission with dialogue stops the rider before it starts.
            adventure.system.rider.ApplyForce(Vector3.zero, true);
        }

        adventure.currentMission = this;

        // Activate all spots.
        foreach (WGraffitiSpot g in spots)
        {
            g.gameObject.SetActive(true);
        }
        // Activate all triggers.
        foreach (WObjectiveTrigger t in triggers)
        {
            t.Enable(true);
        }

        // Spawn all props.
        foreach (GameObject p in props)
        {
            p.SetActive(true);
        }

        // Disable objects if needed.
        foreach (GameObject o in disableDuring)
        {
            o.SetActive(false);
        }

        InitObjectives();

        // Update mission thingy.
        adventure.HUD.missionText.text = flavourText;

        if (remainingObjectives.Count > 0)
        {
            adventure.HUD.EnableArrow(true);
            UpdateArrowTarget(remainingObjectives[0]);
        }
        else
        {
            adventure.HUD.EnableArrow(false);
        }

        // Countdown if applicable.
        if (failIf.timeLimit > 0.0f)
        {
            StartCoroutine(Countdown());
        }

        // Don't allow launching during the mission.
        Enable(false);
    }

    public IEnumerator Countdown()
    {
        // The countdown steps once per fixed update, and stops early as soon as the clear
        // conditions are met.
        for (float time = failIf.timeLimit; time > 0.0f; time -= Time.fixedDeltaTime)
        {
            adventure.HUD.UpdateMissionTime(time.ToString("F2"));

            // Clear early if proper conditions.
            if (ClearCheck())
            {
                break;
            }
            yield return new WaitForFixedUpdate();
        }

        adventure.HUD.UpdateMissionTime(string.Empty);

        // After the loop the mission is checked once more, so meeting the goal on the last tick
        // still counts as a clear.
        if (ClearCheck())
        {
            Complete();
        }
        else
        {
            Fail();
        }
    }

    // Cancelling the mission has the player retreat to the hub and reset mission objectives if neccessary.
    public void Cancel()
    {
        // This stops the countdown so it cannot fail or complete a mission that has been
        // cancelled.
        StopAllCoroutines();

        // Only the active mission is recorded as the last one.
        if (adventure.currentMission == this) { adventure.lastMission = this; }
        adventure.currentMission = null;

        // Reset HUD.
        adventure.HUD.missionText.text = string.Empty;
        adventure.HUD.EnableArrow(false);

        // Undo all objectives.
        foreach (WSprayable s in sprayables)
        {
            s.Undo();
        }
        foreach (WGraffitiSpot g in spots)
        {
            g.Undo();
        }

        // De-activate all targets.
        foreach (WGraffitiSpot g in spots)
        {
            g.gameObject.SetActive(false);
        }
        foreach (WObjectiveTrigger t in triggers)
        {
            t.gameObject.SetActive(false);
        }

        // Disable props.
        foreach (GameObject p in props)
        {
            p.SetActive(false);
        }
        // Enable objects if needed.
        foreach (GameObject o in disableDuring)
        {
            o.SetActive(true);
        }

        // Clear timer.
        adventure.HUD.UpdateMissionTime(string.Empty);

        // Disable score.
        adventure.system.EnableScore(false);

        if (!cleared)
        {
            Enable(true);
        }
    }

    // Failing the mission has the player retreat to the hub and reset mission objectives if neccessary.
    public void Fail()
    {
        Cancel();
        adventure.HUD.MissionFailed();
    }

    // Completing an objective.
    public void Clear(Transform t)
    {
        remainingObjectives.Remove(t);

        // In any mode, one completed objective clears every remaining objective, so the objective
        // check passes at once.
        if (any) { remainingObjectives.Clear(); }
        else if (remainingObjectives.Count > 0) { UpdateArrowTarget(remainingObjectives[0]); }

        if (ClearCheck())
        {
            Complete();
        }
    }

    //Overload.
    public void Clear(WObjectiveTrigger trigger)
    {
        trigger.Enable(false);

        remainingTriggers.Remove(trigger);
        if (any)
        {
            foreach (WObjectiveTrigger t in triggers) { t.gameObject.SetActive(false); }
            remainingTriggers.Clear();
        }

        Clear(trigger.transform);
    }

    //Overload.
    public void Clear(WGraffitiSpot spot)
    {
        remainingSpots.Remove(spot);
        if (any)
        {
            // This runs before the Transform overload, which would otherwise point the arrow at a
            // spot that is already done.
            foreach (WGraffitiSpot g in remainingSpots) { g.gameObject.SetActive(false); }
            remainingSpots.Clear();
        }

        Clear(spot.transform);
    }

    public bool ClearCheck()
    {
        // Clear by combo score.
        if (winIf.comboThreshold > 0)
        {
            // Combo score is checked before score, and objectives count only when both thresholds
            // are 0.
            return adventure.system.rider.state.comboScore >= winIf.comboThreshold;
        }
        // Clear by score.
        else if (winIf.scoreThreshold > 0)
        {
            return adventure.system.score >= winIf.scoreThreshold;
        }
        // Clear by objectves.
        else
        {
            return remainingObjectives.Count == 0;
        }
    }

    // Event: Rider landed on ground.
    public void Land()
    {
        if (failIf.landed)
        {
            Fail();
        }
        else if (ClearCheck())
        {
            Complete();
        }
    }

    // Completing the mission means rewarding the player, returning them to the hub and perhaps playing a cutscene.
    public virtual void Complete()
    {
        StopAllCoroutines();

        // Disable props.
        foreach (GameObject p in props)
        {
            p.SetActive(false);
        }

        // Enable objects if needed.
        foreach (GameObject o in disableDuring)
        {
            o.SetActive(true);
        }

        // Disable objects if needed.
        foreach (GameObject o in disableOnClear)
        {
            o.SetActive(false);
        }

        // Clear mission.
        adventure.MissionClear(this);
        Enable(false);
    }

    public void Undo()
    {
        Cancel();
        Init();
    }

    public void Shuffle()
    {
        // The mission is shown with a 50% chance, and only if it is not already clear.
        Enable(Random.Range(0, 2) == 1 && !cleared);
    }

    public void SortObjectives(Vector3 from)
    {
        if (remainingObjectives.Count > 1)
        {
            // Sorting uses the rider's current position. The from parameter is not read.
            remainingObjectives.Sort(ByDistance);
        }
    }

    // Enable the mission.
    public void Enable(bool enable)
    {
        if (marker) { marker.SetActive(enable); }
        if (startTrigger) { startTrigger.enabled = enable; }
    }

    // Update where the arrow points.
    public void UpdateArrowTarget(Transform t)
    {
        adventure.HUD.UpdateArrowTarget(t);
    }

    // Function to check lock status and unlock new missions if the previous status is higher.
    public void LockCheck(int points, bool quiet = false)
    {
        bool prevStatus = locked;

        // Lock if not enough points.
        bool lockStatus = points < price;

        // Check for requirements.
        foreach (WNetriumMission mission in require)
        {
            if (!mission.cleared) { lockStatus = true; }
        }

        // Do the locking.
        locked = lockStatus;

        // Is is unlocked now?
        if (locked) { prevStatus = false; }

        // Enable/disable trigger.
        if (!cleared) { Enable(!locked); }

        // Announce NEW MISSION if neccessary.
        if (prevStatus && !quiet)
        {
            adventure.NewMissions();
        }
    }

    public void ClearedCheck()
    {
        if (cleared)
        {
            Enable(false);
        }
    }

    int ByDistance(Transform s1, Transform s2)
    {
        Vector3 riderPos = adventure.system.rider.transform.position;

        float d1 = (riderPos - s1.position).sqrMagnitude;
        float d2 = (riderPos - s2.position).sqrMagnitude;

        return d1.CompareTo(d2);
    }
}
