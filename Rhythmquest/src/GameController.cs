using System.Collections.Generic;
using System.Linq;
using Rhythmquest;
using TorvaLix;
using UnityEngine;

/// <summary>
/// The run of a level: checkpoints (passing one banks the coins held), hits, deaths with their
/// respawns, and the end. Every interactable respawns when the player respawns and despawns when
/// the level ends.
/// </summary>
public class GameController : MonoBehaviour
{
    public class Checkpoint
    {
        public int Index;
        public CheckpointDataProto Data;
    }

    private static GameController _instance;

    private CheckpointDataProto[] _checkpoints;

    private bool _ending;

    /// <summary>
    /// Practice plays a level without paying coins and restarts it at the end.
    /// </summary>
    public static bool PracticeMode { get; set; }

    public static Checkpoint CurrentCheckpoint { get; private set; }

    public static int Score { get; private set; }

    public static bool IsTransitioning => _instance._ending || SceneTransitioner.IsTransitioning;

    /// <summary>
    /// Starts the level at its first checkpoint; a chart without checkpoints has one at beat 0.
    /// </summary>
    public static void StartLevel(DifficultyChart chart)
    {
        _instance._checkpoints = chart.Checkpoints.OrderBy(c => c.Beat).DefaultIfEmpty(new CheckpointDataProto()).ToArray();
        Score = 0;
        WarpToCheckpoint(0);
    }

    public static void ScoreHit()
    {
        Score++;
    }

    /// <summary>
    /// The coins held are lost and the player respawns at the current checkpoint.
    /// </summary>
    public static void KillPlayer(bool instant)
    {
        Respawn(instant);
    }

    /// <summary>
    /// Respawns the player at once at the checkpoint with that index.
    /// </summary>
    public static void WarpToCheckpoint(int index)
    {
        CurrentCheckpoint = new Checkpoint { Index = index, Data = _instance._checkpoints[index] };
        Respawn(true);
    }

    private static void Respawn(bool instant)
    {
        CoinUi.Drop();
        foreach (Interactable interactable in Interactable.All)
        {
            interactable.Respawn(instant, true);
        }
        MusicController.Respawn(CurrentCheckpoint.Data.Beat, instant);
    }

    /// <summary>
    /// Leaves the level for the menu; the editor's preview goes back to editing instead. A level
    /// that was not abandoned keeps its banked coins in the save data when they beat the best so far.
    /// </summary>
    public static void EndLevel(bool abandoned)
    {
        foreach (Interactable interactable in Interactable.All)
        {
            interactable.Despawn();
        }
        if (EditorSceneController.Exists)
        {
            EditorSceneController.SetEditMode(true);
            return;
        }
        _instance._ending = true;
        if (!abandoned && !PracticeMode)
        {
            var coins = SaveData.Current.NormalScores.CustomLevelCoins;
            coins[CustomLevelController.LevelKey] = Mathf.Max(coins.GetValueOrDefault(CustomLevelController.LevelKey), CoinUi.Banked);
            GlobalAutoLoad.SaveAsync();
        }
        SceneTransitioner.Transition("menu");
    }

    protected virtual void Awake()
    {
        _instance = this;
    }

    protected virtual void Update()
    {
        if (!MusicController.Initialized || CurrentCheckpoint == null || MusicController.Respawning)
        {
            return;
        }

        int next = CurrentCheckpoint.Index + 1;
        if (next < _checkpoints.Length && MusicController.CurrentBeat() >= _checkpoints[next].Beat)
        {
            CurrentCheckpoint = new Checkpoint { Index = next, Data = _checkpoints[next] };
            CoinUi.Bank();
        }
    }
}
