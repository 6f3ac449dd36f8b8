/*
 * Initialises every assigned ShareService on start and passes each story or invitation to all of
 * them in array order.
 */
using UnityEngine;

public class ShareManager : MonoBehaviour
{
    public ShareService[] services;

	private void Start()
	{
        foreach (var s in services) {
            s.Initialise();
        }
	}

    public void Share(ShareStory story)
    {
        foreach (var s in services)
        {
            s.ShareStory(story);
        }
    }

    public void Share(ShareInvitation invite)
    {
        foreach (var s in services)
        {
            s.ShareInvite(invite);
        }
    }
}
