using UnityEngine;
using System.Collections.Generic;

public class UserLeaderBoard
{
	/// <summary>
	/// 0: Boss kills       1:bestVIP -> Format:[a,b]+[a,b]=[a+a,b+b]
	/// The highest Boss     The highest Barrier
	/// 2: ASCENT clear ( Fastest time )
	/// 3: TEMPLE clear ( Fastest time )
	/// 4: VS ARENA ( Max trophy )
	/// 5: PVE ( Total damage in 1 time)
	/// </summary>
	public string imageUser;
	public string nameUser;
    public List<int> sttUser;
	public List<int> value;

	public UserLeaderBoard(){
		sttUser = new List<int>(){0,0,0,0,0,0};
		value = new List<int>(){0,0,0,0,0,0};
	}
}
