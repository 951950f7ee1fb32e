// Stand-in for the Countly analytics plug-in: posted events are recorded in a list; nothing is sent.
using System.Collections.Generic;

public class Countly
{
    static readonly Countly theInstance = new Countly();
    public static Countly Instance { get { return theInstance; } }

    public string AppVersion { get; set; }

    // Copies of the events posted, segmentation as it was when posted.
    public readonly List<CountlyEvent> PostedEvents = new List<CountlyEvent>();

    public void PostEvent(CountlyEvent e)
    {
        PostedEvents.Add(new CountlyEvent
        {
            Key = e.Key,
            Count = e.Count,
            Sum = e.Sum,
            Segmentation = e.Segmentation == null ? null : new Dictionary<string, string>(e.Segmentation),
        });
    }
}

public class CountlyEvent
{
    public string Key { get; set; }
    public long Count { get; set; }
    public double? Sum { get; set; }
    public Dictionary<string, string> Segmentation { get; set; }
}
