/// <summary>
/// Eat at a building that gives water.
/// </summary>
public class Drink : Eat
{
	public static Drink instance = new Drink();

	public Drink() : base()
	{
		nameId = "Drink";
		typeNeeded = Building.GiveType.Water;
	}
}
