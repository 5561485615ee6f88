/*
 * Second name of Valbezo.GetMoreGames, under which the start-up steps check it exists.
 */
public static class ValbezoGetMoreGames
{
	public static Valbezo.GetMoreGames Instance
	{
		get { return Valbezo.GetMoreGames.instance; }
	}
}
