/*
 * Turns a chart into spawned level objects. The pool is cleared, the events are sorted by beat and
 * copied, and each event that needs an object is spawned at its beat's spot on the player's path.
 * Multi-hit enemies gather their helper events from later in the sorted list, and helper events
 * spawn nothing themselves.
 */
using System.Linq;
using Rhythmquest;
using UnityEngine;

/// <summary>
/// Makes the level's objects from its chart: jump triggers for the normal jumps (a tutorial one for
/// the jump tutorial), moving enemies, multi-hit enemies with their two helper events, and the end.
/// </summary>
public static class LevelGenerator
{
    /// <summary>
    /// A chart event as the objects made from it keep it.
    /// </summary>
    public class EventData
    {
        public Rhythmquest.EventType Type;
        public float Beat;
    }

    public static void Generate(DifficultyChart chart)
    {
        // Clearing first means regenerating never keeps objects from the previous chart.
        LevelGeneratorPoolManager.Clear();
        // OrderBy is stable, so events on the same beat keep their chart order.
        var events = chart.Events.OrderBy(e => e.Beat).Select(e => new EventData { Type = e.Type, Beat = e.Beat }).ToList();
        for (int i = 0; i < events.Count; i++)
        {
            // Declared inside the loop, so each spawn callback captures its own event.
            EventData e = events[i];
            // x comes from the beat, and y is the player's height at that x.
            var position = new Vector3(LevelController.Stats.BeatToX(e.Beat), LevelController.Stats.XToPlayerY.Get(LevelController.Stats.BeatToX(e.Beat)));
            switch (e.Type)
            {
                case Rhythmquest.EventType.NormalJump:
                case Rhythmquest.EventType.NormalJumpUp:
                case Rhythmquest.EventType.NormalJumpDown:
                case Rhythmquest.EventType.JumpTutorial:
                    LevelGeneratorPoolManager.Spawn<JumpActionEffectTrigger>(LevelGeneratorPoolManager.PrefabType.JumpActionEffectTrigger, position, trigger =>
                    {
                        trigger.Callback = new InteractionCallback(e.Beat);
                        trigger.EditorData = new[] { e };
                        trigger.IsTutorial = e.Type == Rhythmquest.EventType.JumpTutorial;
                    });
                    break;
                case Rhythmquest.EventType.MovingEnemy:
                    LevelGeneratorPoolManager.Spawn<MovingEnemy>(LevelGeneratorPoolManager.PrefabType.MovingEnemy, position, enemy => enemy.Beat = e.Beat);
                    break;
                case Rhythmquest.EventType.MultiHitEnemy:
                case Rhythmquest.EventType.MultiHitEnemyEighth:
                    bool eighth = e.Type == Rhythmquest.EventType.MultiHitEnemyEighth;
                    var helper = eighth ? Rhythmquest.EventType.MultiHitEnemyHelperEighth : Rhythmquest.EventType.MultiHitEnemyHelper;
                    // Takes the first two helpers of the matching kind anywhere after this event
                    // and puts the enemy's own event first: for an enemy at beat 4 with helpers at
                    // 4.5 and 5, hits is 4, 4.5, 5.
                    EventData[] hits = events.Skip(i + 1).Where(other => other.Type == helper).Take(2).Prepend(e).ToArray();
                    // With fewer than two helpers no enemy is spawned.
                    if (hits.Length < 3)
                    {
                        Debug.LogWarningFormat("The multi-hit enemy at beat {0} lacks its two helper events", e.Beat);
                        break;
                    }
                    LevelGeneratorPoolManager.Spawn<MultiHitEnemy>(LevelGeneratorPoolManager.PrefabType.MultiHitEnemy, position, enemy =>
                    {
                        enemy.Callback = new InteractionCallback(e.Beat);
                        enemy.EditorData = hits;
                        enemy.Beats = hits.Select(hit => hit.Beat).ToArray();
                        // An offbeat hit is one off the whole beats.
                        enemy.Offbeats = hits.Select(hit => hit.Beat != Mathf.Floor(hit.Beat)).ToArray();
                        enemy.Eighth = eighth;
                    });
                    break;
                case Rhythmquest.EventType.LevelEnd:
                    LevelGeneratorPoolManager.Spawn<LevelEnd>(LevelGeneratorPoolManager.PrefabType.LevelEnd, position, end =>
                    {
                        end.Beat = e.Beat;
                        end.EditorData = new[] { e };
                    });
                    break;
            }
        }
    }
}
