/*
 * Data asset for one story share: an id, a URL, and success and failure events.
 */
using UnityEngine.Events;
using UnityEngine;

public class ShareStory : ScriptableObject
{
    public UnityEvent OnShareSuccess = new UnityEvent();
    public UnityEvent OnShareFailed = new UnityEvent();

    public string Id { get; set; }
    public string Url { get; set; }
}
