using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class OnlineTests
{
	readonly ITestOutputHelper output;
	public OnlineTests(ITestOutputHelper output) { this.output = output; }

	[Fact]
	public void Debug1()
	{
		using (TestGame game = new TestGame())
		{
			game.Wait(1);
			FactoryObject f = game.Find<FormArena>().listMyItem;
			string path = f.name; for (Transform t = f.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
			output.WriteLine(path + " base=" + f.componentBase + " comps=" + string.Join(",", f.componentBase.GetComponents<Component>().Select(c => c.GetType().Name)));
		}
	}
}
