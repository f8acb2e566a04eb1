// Stand-in for the platform's native file dialog plug-in: the host answers it with a path (an input line, or a test's own call); an empty answer cancels.
using System.Threading.Tasks;
using UnityEngine;

namespace NativeDialogs
{
    public static class FileDialog
    {
        private static TaskCompletionSource<string> _pending;

        /// <summary>What the open dialog asks for, or null when none is open.</summary>
        public static string Waiting { get; private set; }

        public static Task<string> Open(string title, params string[] extensions) => Ask($"{title} (*.{string.Join(", *.", extensions)})");

        public static Task<string> Save(string title, string defaultName, string extension) => Ask($"{title} ({defaultName}.{extension})");

        private static Task<string> Ask(string prompt)
        {
            Debug.Log("File dialog: " + prompt);
            Waiting = prompt;
            _pending = new TaskCompletionSource<string>();
            return _pending.Task;
        }

        public static void Answer(string path)
        {
            var pending = _pending;
            _pending = null;
            Waiting = null;
            pending?.SetResult(string.IsNullOrEmpty(path) ? null : path);
        }
    }
}
