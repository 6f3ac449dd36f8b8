/*
 * Abstract base for a share target: Initialise, ShareStory and ShareInvite forward to the matching
 * protected Do method, and only subclasses can set Initialised.
 */
using UnityEngine;

public abstract class ShareService : MonoBehaviour {

    public bool Initialised { get; protected set; }

    public void Initialise()
    {
        DoInitialise();
    }

    protected abstract void DoInitialise();

    public void ShareStory(ShareStory story)
    {
        DoShareStory(story);
    }

    protected abstract void DoShareStory(ShareStory story);

    public void ShareInvite(ShareInvitation invite)
    {
        DoShareInvite(invite);
    }

    protected abstract void DoShareInvite(ShareInvitation invite);
}
