// Replacement for UniTask (Cysharp.Threading.Tasks): only the awaiter of a web request operation, handed on to the stand-in's own.
using UnityEngine;
using UnityEngine.Networking;

namespace Cysharp.Threading.Tasks
{
    public static class UnityAsyncExtensions
    {
        public static AsyncOperationAwaiter GetAwaiter(this UnityWebRequestAsyncOperation operation) => ((AsyncOperation)operation).GetAwaiter();
    }
}
