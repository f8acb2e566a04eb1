using TMPro;
using UnityEngine;

/// <summary>
/// The run's coins: those held since the last bank, lost on a death, and those banked at
/// checkpoints and the end.
/// </summary>
public class CoinUi : MonoBehaviour
{
    private static int _held;

    [SerializeField]
    private TMP_Text _text;

    public static int Banked { get; private set; }

    public static void Collect()
    {
        _held++;
    }

    public static void Bank()
    {
        Banked += _held;
        _held = 0;
    }

    public static void Drop()
    {
        _held = 0;
    }

    protected virtual void Awake()
    {
        _held = 0;
        Banked = 0;
    }

    protected virtual void Update()
    {
        _text.text = $"<sprite name=\"coin_0\"> {Banked + _held}";
    }
}
