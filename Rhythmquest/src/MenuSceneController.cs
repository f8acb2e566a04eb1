using System.Collections.Generic;
using TorvaLix;
using UnityEngine;

/// <summary>
/// The menu scene: switching between its menus, each switch a short transition, and the menu music's
/// fade.
/// </summary>
public class MenuSceneController : MonoBehaviour
{
    public const float kTransitionDuration = 0.5f;

    /// <summary>
    /// A full fade of the menu music takes half a second.
    /// </summary>
    private const float kFadeSpeed = 2f;

    /// <summary>
    /// The menu music's tempo.
    /// </summary>
    private const float kMusicBpm = 120f;

    private static MenuSceneController _instance;

    private static float _transitionEnd;

    private static float _fadeVolume = 1;

    private static double _musicStartTime;

    [SerializeField]
    private MenuController _firstMenu;

    /// <summary>
    /// The keys of the menus switched away from, for "back".
    /// </summary>
    private readonly Stack<string> _history = new Stack<string>();

    public static float TransitionTimeLeft => Mathf.Max(0, _transitionEnd - Time.unscaledTime);

    public static bool Transitioning => TransitionTimeLeft > 0;

    public static void StartTransition(float duration)
    {
        _transitionEnd = Time.unscaledTime + duration;
    }

    public static void SwitchMenu(string key)
    {
        MenuController menu = MenuController.ByKey(key);
        if (menu == null)
        {
            Debug.LogErrorFormat("Menu with key {0} does not exist!", key);
            return;
        }

        _instance._history.Push(MenuController.CurrentKey);
        menu.Activate(kTransitionDuration);
    }

    /// <summary>
    /// Without a menu before, nothing happens.
    /// </summary>
    public static void Back()
    {
        if (_instance._history.Count > 0)
        {
            MenuController.ByKey(_instance._history.Pop()).Activate(kTransitionDuration);
        }
    }

    /// <summary>
    /// 1 plays the menu music at full volume, 0 fades it out.
    /// </summary>
    public static void SetFadeVolume(float volume)
    {
        _fadeVolume = volume;
    }

    /// <summary>
    /// Beats of the menu music since the scene started it, on the audio clock.
    /// </summary>
    public static float CurrentBeat()
    {
        return (float)(AudioDspTimeKeeper.CurrentAudioTime() - _musicStartTime) * kMusicBpm / 60f;
    }

    public static void Quit()
    {
        Application.Quit();
    }

    protected virtual void Awake()
    {
        _instance = this;
        _fadeVolume = 1;
    }

    protected virtual void Start()
    {
        _musicStartTime = AudioDspTimeKeeper.CurrentAudioTime();
        _firstMenu.Activate();
    }

    protected virtual void Update()
    {
        AudioManager.MusicVolume = Mathf.MoveTowards(AudioManager.MusicVolume, _fadeVolume, kFadeSpeed * Time.unscaledDeltaTime);
    }
}
