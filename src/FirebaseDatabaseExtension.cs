/*
 * Wraps Firebase writes so each one first waits for FirebaseMP.MPValidate and writes only if that
 * succeeds with true. The returned task gives true after a successful write. It gives false if
 * validation fails or returns false, or if the write faults.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Firebase.Database;

public static class FirebaseDatabaseExtension {

    public static Task<bool> MPSetValueAsync(this DatabaseReference db, object value)
    {
        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

        FirebaseMP.MPValidate().ContinueWith(taskValid =>
        {
            // Result is read only after checking IsFaulted, because reading Result of a faulted
            // task throws.
            if (!taskValid.IsFaulted && taskValid.Result)
                db.SetValueAsync(value).ContinueWith(taskSet =>
                {
                    tcs.SetResult(!taskSet.IsFaulted);
                });
            else
                tcs.SetResult(false);
        });

        return tcs.Task;
    }

    public static Task<bool> MPUpdateChildrenAsync(this DatabaseReference db, Dictionary<string, object> update)
    {
        // Keys containing "arenaId" with a null, "NULL" or empty value only log a warning; the
        // update is still sent.
        foreach (KeyValuePair<string, object> pair in update)
            if (pair.Key.Contains("arenaId"))
                if (pair.Value == null || pair.Value.ToString().In("NULL", string.Empty))
                    Debug.LogWarning(">> SUBMITTING ARENA ID NULL");


        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

        FirebaseMP.MPValidate().ContinueWith(taskValid =>
        {
            if (!taskValid.IsFaulted && taskValid.Result)
                db.UpdateChildrenAsync(update).ContinueWith(taskUpdate =>
                {
                    // A faulted update gives false instead of passing its exception on to the
                    // caller.
                    tcs.SetResult(!taskUpdate.IsFaulted);
                });
            else
                tcs.SetResult(false);
        });

        return tcs.Task;
    }
}
