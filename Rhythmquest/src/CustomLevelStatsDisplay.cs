/*
 * Copies a level's computed statistics into their text fields: one count per enemy kind,
 * checkpoints, jump kinds and zone kinds, plus tempo and song length. The tempo comes in as a
 * separate argument rather than from the stats object.
 */
using TorvaLix;
using Rhythmquest;
using TMPro;
using UnityEngine;

public class CustomLevelStatsDisplay : MonoBehaviour
{
    [SerializeField]
    private TMP_Text _basicEnemyCount;

    [SerializeField]
    private TMP_Text _flyingEnemyCount;

    [SerializeField]
    private TMP_Text _doubleHitEnemyCount;

    [SerializeField]
    private TMP_Text _multiHitEnemyCount;

    [SerializeField]
    private TMP_Text _multiHitEnemyEighthCount;

    [SerializeField]
    private TMP_Text _combinedEnemyCount;

    [SerializeField]
    private TMP_Text _spikeEnemyCount;

    [SerializeField]
    private TMP_Text _checkpointCount;

    [SerializeField]
    private TMP_Text _normalJumpCount;

    [SerializeField]
    private TMP_Text _airJumpCount;

    [SerializeField]
    private TMP_Text _flightPathCount;

    [SerializeField]
    private TMP_Text _waterZoneCount;

    [SerializeField]
    private TMP_Text _speedZoneCount;

    [SerializeField]
    private TMP_Text _bpm;

    [SerializeField]
    private TMP_Text _songLength;

    public void ShowFor(CustomLevelStatsProto stats, float bpm)
    {
        // Each count is shown as a plain integer string; every text field must be assigned in the
        // inspector.
        _basicEnemyCount.text = stats.BasicEnemyCount.ToString();
        _flyingEnemyCount.text = stats.FlyingEnemyCount.ToString();
        _doubleHitEnemyCount.text = stats.DoubleHitEnemyCount.ToString();
        _multiHitEnemyCount.text = stats.MultiHitEnemyCount.ToString();
        _multiHitEnemyEighthCount.text = stats.MultiHitEnemyEighthCount.ToString();
        _combinedEnemyCount.text = stats.CombinedEnemyCount.ToString();
        _spikeEnemyCount.text = stats.SpikeEnemyCount.ToString();

        _checkpointCount.text = stats.CheckpointCount.ToString();

        _normalJumpCount.text = stats.NormalJumpCount.ToString();
        _airJumpCount.text = stats.AirJumpCount.ToString();

        _flightPathCount.text = stats.FlightPathCount.ToString();
        _waterZoneCount.text = stats.WaterZoneCount.ToString();
        _speedZoneCount.text = stats.SpeedZoneCount.ToString();

        // The format rounds to one decimal place, so 127.96 shows as "128.0", and the decimal
        // separator follows the current culture.
        _bpm.text = $"{bpm:0.0}";
        // The length in seconds is passed to Utils.FormatTimeAsMS for display.
        _songLength.text = Utils.FormatTimeAsMS(stats.MusicLengthSeconds);
    }
}
