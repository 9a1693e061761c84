// Stand-in for NGUI's EventDelegate (NGUI plug-in): a callback kept in a list and run when a tween finishes.
using System.Collections.Generic;

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback callback;
    public bool oneShot;

    public EventDelegate(Callback call) { callback = call; }

    public void Execute() { if (callback != null) callback(); }

    public static void Set(List<EventDelegate> list, Callback call) { Set(list, new EventDelegate(call)); }
    public static void Set(List<EventDelegate> list, EventDelegate del)
    {
        list.Clear();
        if (del != null) list.Add(del);
    }

    // Adds the callback unless the list already runs it.
    public static void Add(List<EventDelegate> list, Callback call) { Add(list, new EventDelegate(call)); }
    public static void Add(List<EventDelegate> list, EventDelegate del)
    {
        if (del == null || list.Contains(del)) return;
        foreach (EventDelegate d in list) if (d != null && d.callback != null && d.callback == del.callback) return;
        list.Add(del);
    }

    public static void Remove(List<EventDelegate> list, EventDelegate del) { list.Remove(del); }

    // Runs each delegate still in the list; one-shot delegates are taken out as they run.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate d in list.ToArray())
        {
            if (d == null || !list.Contains(d)) continue;
            if (d.oneShot) list.Remove(d);
            d.Execute();
        }
    }
}
