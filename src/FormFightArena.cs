using System.Threading.Tasks;
using Firebase.Extensions;

// The arena's entry form: the player picks the solo or the team arena; FirebaseMP shows a season's result first,
// else the arena opens.
public class FormFightArena : FormBase2
{
	static FormFightArena _instance;
	public static FormFightArena instance
	{
		get
		{
			// The form waits inactive in the scene (no Awake yet) until it is first opened.
			if (_instance == null)
				_instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<FormFightArena>()[0];
			return _instance;
		}
	}

	public void OpenArenaSolo()
	{
		OpenArena(ArenaRankType.solo);
	}

	public void OpenArenaTeam()
	{
		OpenArena(ArenaRankType.team);
	}

	private void OpenArena(ArenaRankType rankType)
	{
		FirebaseMP.RefreshRank(rankType).ContinueWithOnMainThread((Task<bool> shownResult) =>
		{
			if (!shownResult.Result)
			{
				ChangeForm(FormArena.instance, 0);
			}
		});
	}
}
