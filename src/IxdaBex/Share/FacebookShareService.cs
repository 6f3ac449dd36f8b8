namespace IxdaBex.Share
{
    /// <summary>
    /// Shares stories as links and sends app invitations through the social network, raising the
    /// story's or invitation's success or failure event with the network's answer.
    /// </summary>
    public class FacebookShareService : ShareService
    {
        protected override void DoInitialise()
        {
            Initialised = true;
        }

        protected override void DoShareStory(ShareStory story)
        {
            StandIn.Social.Network.ShareLink(story.Url, story.OnShareSuccess.Invoke, reason =>
            {
                Debug.Log("Share failed: " + reason);
                story.OnShareFailed.Invoke();
            });
        }

        /// <summary>
        /// Success carries the number of friends the invitation went to.
        /// </summary>
        protected override void DoShareInvite(ShareInvitation invite)
        {
            StandIn.Social.Network.Invite(invite.InviteUrl, invite.ImageUrl, invite.OnShareSuccess.Invoke, reason =>
            {
                Debug.Log("Invite failed: " + reason);
                invite.OnShareFailed.Invoke();
            });
        }
    }
}
