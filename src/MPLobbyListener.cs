/// <summary>
/// A listener with two callbacks, one to set a lobby status message and one to hide the lobby.
/// </summary>
public interface MPLobbyListener
{
	void SetLobbyStatusMessage(string message);

	void HideLobby();
}
