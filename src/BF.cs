using Facebook.Unity;

// The first UI generation's Facebook calls: InviteFB invites the player's friends, starting the Facebook SDK first if needed.
public static class BF
{
	public static void InviteFB()
	{
		if (!FB.IsInitialized)
		{
			FB.Init(InviteFB);
			return;
		}
		FB.AppRequest("Come and fight with me!", "INVITE FRIENDS");
	}
}
