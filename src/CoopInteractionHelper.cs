/// <summary>
/// The helper of a coop. Its points are the doors chickens go through at night (each may have a
/// child point further inside) and come out of in the morning; Sleep looks for exactly this type.
/// </summary>
public class CoopInteractionHelper : InteractionHelperBase
{
}
