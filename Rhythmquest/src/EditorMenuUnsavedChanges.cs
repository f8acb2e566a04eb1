/*
 * Shows a discard-or-keep dialog and hands its answer back as a task. Show activates the one
 * instance that Awake registered, and a button click hides the dialog and completes the task, so
 * that Awake must have run before Show is called.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks whether to drop the level's unsaved changes: the discard button answers true, the cancel
/// button false.
/// </summary>
public class EditorMenuUnsavedChanges : MonoBehaviour
{
    private static EditorMenuUnsavedChanges _instance;

    [SerializeField]
    private Button _discardButton;

    [SerializeField]
    private Button _cancelButton;

    private TaskCompletionSource<bool> _answer;

    public static Task<bool> Show()
    {
        // A fresh source on every Show gives each call its own task.
        _instance._answer = new TaskCompletionSource<bool>();
        _instance.gameObject.SetActive(true);
        _instance._cancelButton.Select();
        return _instance._answer.Task;
    }

    protected virtual void Awake()
    {
        _instance = this;
        _discardButton.onClick.AddListener(() => Answer(true));
        _cancelButton.onClick.AddListener(() => Answer(false));
        gameObject.SetActive(false);
    }

    private void Answer(bool discard)
    {
        // The dialog is hidden before the result is set, because code awaiting the task may resume
        // inside SetResult.
        gameObject.SetActive(false);
        _answer.SetResult(discard);
    }
}
