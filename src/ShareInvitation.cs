/*
 * Data asset for one invitation share: an id, invite and image URLs, a success event carrying an
 * int and a failure event.
 */
using UnityEngine;
using UnityEngine.Events;

public class ShareInvitation : ScriptableObject
{
    public IntEvent OnShareSuccess = new IntEvent();
    public UnityEvent OnShareFailed = new UnityEvent();

    public string Id { get; set; }
    public string InviteUrl { get; set; }
    public string ImageUrl { get; set; }
    
    #region UnityEvents Classes

    public class IntEvent : UnityEvent<int> { };

    #endregion
}
