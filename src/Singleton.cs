// One shared instance of a plain class, made on first use.
public class Singleton<T> where T : class, new()
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new T();
			}
			return instance;
		}
	}
}
