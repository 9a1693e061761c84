// Stands in for Firebase's task extensions (Firebase.Extensions): a continuation that runs on Unity's main thread, where
// the engine's calls are allowed, at the next frame or at once when the task is done and the caller is on the main thread.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            return task.ContinueWith(continuation, MainThreadScheduler.Instance);
        }
    }
}
